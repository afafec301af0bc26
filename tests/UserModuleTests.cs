/*
 * Drives the SIMPL+ user module the way Program does. Load passes the port, passcode, key and four
 * labels, and every one of the 15 TRIGGER outputs records its changes as "n=value". Each test
 * wires a chosen set of outputs and raises ENABLE through Program.Start before sending HTTP
 * requests. Each test drops ENABLE at the end so the listener stops.
 */
using System.Collections.Generic;
using System.Net.Http;
using Crestron.Logos.SplusObjects;
using UserModule_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00;
using Xunit;

public class UserModuleTests
{
    readonly ushort port = Http.FreePort();
    readonly List<string> changes = new List<string>();
    readonly UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 module;

    public UserModuleTests()
    {
        // Load writes args[i] to parameter join 10 + i, so the port goes to join 10, "1234" to 11,
        // the key to 12, and "Lights On" through "Unwired" to joins 13 to 16.
        module = Program.Load(new[] { port.ToString(), "1234", "NOT-A-KEY", "Lights On", "Blinds", "Scene 3", "Unwired" });
        for (uint n = 1; n <= 15; n++)
        {
            uint trigger = n;
            module.m_DigitalOutputList[n - 1].Changed += value => changes.Add(string.Format("{0}={1}", trigger, value));
        }
    }

    [Fact]
    public void TriggerPulsesItsOutput()
    {
        DigitalInput enable = Program.Start(module, 1, 2, 3);
        Assert.Equal((200, "Trigger=2"), Http.Send(port, "/trigger", "Passcode=1234&Trigger=2"));
        // A trigger pulses its output: it goes to 1 and back to 0, giving these two changes in
        // this order.
        Assert.Equal(new[] { "2=1", "2=0" }, changes);
        enable.Value = 0;
    }

    [Fact]
    public void HighestWiredOutputSetsTheCount()
    {
        // Outputs 1 and 3 are wired and output 2 is not. The expected /update lists three labels,
        // so the count follows the highest wired output, and the fourth label is left out.
        DigitalInput enable = Program.Start(module, 1, 3);
        Assert.Equal((200, "Label1=Lights%20On&Label2=Blinds&Label3=Scene%203"), Http.Send(port, "/update", "Passcode=1234"));
        // Trigger 4 lies above the count and 0 below 1. Both are still answered with 200 and
        // echoed, yet no output changes.
        Assert.Equal((200, "Trigger=4"), Http.Send(port, "/trigger", "Passcode=1234&Trigger=4"));
        Assert.Equal((200, "Trigger=0"), Http.Send(port, "/trigger", "Passcode=1234&Trigger=0"));
        Assert.Empty(changes);
        enable.Value = 0;
    }

    [Fact]
    public void EnableFollowsTheListener()
    {
        DigitalInput enable = Program.Start(module, 1);
        enable.Value = 0;
        // Dropping ENABLE is expected to close the listener, so the connection is refused.
        Assert.Throws<HttpRequestException>(() => Http.Send(port, "/update", "Passcode=1234"));
        enable.Value = 1;
        // With only output 1 wired, /update returns just the first label.
        Assert.Equal((200, "Label1=Lights%20On"), Http.Send(port, "/update", "Passcode=1234"));
        enable.Value = 0;
    }
}
