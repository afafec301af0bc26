/*
 * Checks a licence key by hashing the plugin name, an identifier read from the control system's
 * "ver" console output and the device name, then spelling the MD5 digest as a grouped 39-character
 * string to compare with the supplied key. A failure to read the identifier returns false at once;
 * a mismatch or an exception during hashing is logged and also returns false.
 */
using Crestron.SimplSharp;
using Crestron.SimplSharp.Cryptography;

using System;
using System.Text;
using System.Text.RegularExpressions;

internal static class LicenceVerifier
{
    internal static bool IsLicenceValid(string plugin, string device, string key)
    {
        // Kept when the console command fails or the pattern doesn't match, so hashing still runs
        // over this fallback text.
        string sKey = "INVALID!";

        try
        {
            string result = string.Empty;

            if (CrestronConsole.SendControlSystemCommand("ver", ref result))
            {
                // Captures the text after the last '#' that is followed by a closing ']' inside a
                // bracketed part of the output.
                Regex reDevice = new Regex(@".+?\[.+#(.+?)\]");
                Match mDevice = reDevice.Match(result);

                if (mDevice.Success)
                    sKey = mDevice.Groups[1].Value;
            }
        }
        catch (Exception e)
        {
            ErrorLog.Error("{0}: Cannot verify licence [{1}] - unable to continue: {2}", plugin, key, e.Message);
            return false;
        }

        try
        {
            string s = string.Format("{0}{1}{2}", plugin.ToLower().Trim(), sKey.ToLower(), device.ToLower().Trim());

            MD5 m5 = MD5.Create();
            byte[] bDigest = m5.ComputeHash(Encoding.ASCII.GetBytes(s));

            char[] alphabet = { 'A', 'C', 'E', 'G', 'J', 'L', 'N', 'P', 'R', 'T', 'V', 'X', 'B', 'D', 'F', 'H' };

            string kGenerated = string.Empty;
            // Each digest byte yields two characters, high nibble then low, taken from the
            // 16-letter table; e.g. byte 0x2B gives alphabet[2] 'E' then alphabet[11] 'X'.
            for (int i = 0; i < 32; i++)
            {
                kGenerated += alphabet[i % 2 == 0 ? bDigest[i / 2] >> 4 : bDigest[i / 2] & 0xF];
                // A dash follows every fourth character except the last, giving eight groups of
                // four.
                if (i % 4 == 3 && i != 31)
                    kGenerated += "-";
            }

            // Only the supplied key needs upper-casing, since every table letter is already
            // upper-case.
            if (kGenerated == key.ToUpper())
            {
                ErrorLog.Notice("{0}: Licence verification successful", plugin);
                return true;
            }
            else
                ErrorLog.Error("{0}: Licence verification failed [{1}] for serial #{2}", plugin, key, sKey);
        }
        catch (Exception e)
        {
            ErrorLog.Error("{0}: Licence verification failed [{1}] for serial #{2}: {3}", plugin, key, sKey, e.Message);
        }

        return false;
    }
}
