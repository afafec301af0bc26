// Stand-in for the control system's SIMPL program: it loads the module, gives it its settings, wires
// TRIGGER[1..n] for the n labels given and drives ENABLE from standard input.
using System;
using Crestron.Logos.SplusObjects;
using UserModule_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00;

public static class Program
{
    // Creates the module and sets SERVERPORT (join 10), then PASSCODE, LICENCEKEY and LABEL[n] (11 on).
    public static UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 Load(string[] args)
    {
        UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 module = new UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00("ConnectIQ", "1", CrestronStringEncoding.ASCII);
        module.LogosSplusInitialize();
        module.LogosSimplSharpInitialize();

        ((UShortParameter)module.m_ParameterList[10]).Value = ushort.Parse(args[0]);
        for (uint i = 1; i < args.Length; i++)
            ((StringParameter)module.m_ParameterList[10 + i]).Value = args[i];

        return module;
    }

    // Wires the given TRIGGER outputs, runs FunctionMain and pushes ENABLE; answers ENABLE.
    public static DigitalInput Start(UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 module, params uint[] wired)
    {
        foreach (uint n in wired)
            module.m_DigitalOutputList[n - 1].Wired = true;
        module.FunctionMain(null);

        DigitalInput enable = module.m_DigitalInputList[0];
        enable.Value = 1;
        return enable;
    }

    public static void Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: <port> <passcode> <licence key> <label 1> [<label 2> ... up to 15]");
            return;
        }

        UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 module = Load(args);
        uint[] wired = new uint[args.Length - 3];
        for (uint n = 1; n <= wired.Length; n++)
        {
            uint trigger = n;
            wired[n - 1] = n;
            module.m_DigitalOutputList[n - 1].Changed += value => Console.WriteLine("TRIGGER[{0}] = {1}", trigger, value);
        }

        DigitalInput enable = Start(module, wired);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string command = line.Trim();
            if (command == "0" || command == "1")
                enable.Value = ushort.Parse(command);
        }

        enable.Value = 0;
    }
}
