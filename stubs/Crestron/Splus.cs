// Stand-in for the control processor's SIMPL+ runtime (namespaces Crestron.Logos.SplusObjects and
// Crestron.Logos.SplusLibrary): the host creates a module, sets its parameters, marks its wired
// outputs, runs FunctionMain and drives its inputs; handlers run on the host's thread.
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding { ASCII }

    public abstract class SplusObject
    {
        readonly string instanceName;

        // Signals and parameters by join number, as the host reads them.
        public readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        public readonly Dictionary<uint, object> m_ParameterList = new Dictionary<uint, object>();
        public SplusStructureBase NVRAM;

        protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding)
        {
            this.instanceName = instanceName;
        }

        public abstract void LogosSplusInitialize();

        public abstract void LogosSimplSharpInitialize();

        public abstract object FunctionMain(object obj);

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args) { return new SplusExecutionContext(); }

        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode() { return new SplusExecutionContext(); }

        protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }

        protected void ObjectCatchHandler(Exception e)
        {
            ErrorLog.Error("{0}: {1}", instanceName, e.Message);
        }

        protected void ObjectFinallyHandler(SignalEventArgs args = null) { }

        // The host sets the parameters before it runs FunctionMain.
        protected void WaitForInitializationComplete() { }

        protected int IsSignalDefined(DigitalOutput output)
        {
            return output.Wired ? 1 : 0;
        }
    }

    public class SplusExecutionContext
    {
        public int SourceCodeLine;
    }

    public class SignalEventArgs : EventArgs { }

    public class InputChangeHandlerWrapper
    {
        public readonly Func<object, object> Handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool unused)
        {
            Handler = handler;
        }
    }

    public class DigitalInput
    {
        ushort value;

        public readonly List<InputChangeHandlerWrapper> OnDigitalPush = new List<InputChangeHandlerWrapper>();
        public readonly List<InputChangeHandlerWrapper> OnDigitalRelease = new List<InputChangeHandlerWrapper>();

        public DigitalInput(uint join, SplusObject owner) { }

        // Set by the host: going high runs the push handlers, going low the release handlers.
        public ushort Value
        {
            get { return value; }
            set
            {
                if ((value != 0) == (this.value != 0))
                    return;

                this.value = value;
                foreach (InputChangeHandlerWrapper wrapper in value != 0 ? OnDigitalPush : OnDigitalRelease)
                    wrapper.Handler(new SignalEventArgs());
            }
        }
    }

    public class DigitalOutput
    {
        ushort value;

        // Set by the host when the output is wired; it is told of every change of Value.
        public bool Wired;
        public event Action<ushort> Changed;

        public DigitalOutput(uint join, SplusObject owner) { }

        public ushort Value
        {
            get { return value; }
            set
            {
                if (value == this.value)
                    return;

                this.value = value;
                if (Changed != null)
                    Changed(value);
            }
        }
    }

    // 1-based, as SIMPL+ numbers its arrays.
    public class InOutArray<T>
    {
        readonly T[] items;

        public InOutArray(int size, SplusObject owner)
        {
            items = new T[size];
        }

        public T this[uint index]
        {
            get { return items[index - 1]; }
            set { items[index - 1] = value; }
        }
    }

    public class UShortParameter
    {
        public ushort Value;

        public UShortParameter(uint join, SplusObject owner) { }
    }

    public class CrestronString
    {
        public string Value = "";

        public override string ToString()
        {
            return Value;
        }

        public SimplSharpString ToSimplSharpString()
        {
            return new SimplSharpString(Value);
        }
    }

    public class StringParameter : CrestronString
    {
        public StringParameter(uint join, SplusObject owner) { }

        public StringParameter(uint join, uint arrayJoin, SplusObject owner) { }
    }

    public class SocketInfo
    {
        public bool ResolveHostName;

        public SocketInfo(int id, SplusObject owner) { }
    }

    public static class InitialParametersClass
    {
        public static bool ResolveHostName;
    }

    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int id, bool a, bool b) { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller) { }

        public void PopulateCustomAttributeList(bool b) { }
    }
}

namespace Crestron.Logos.SplusLibrary
{
    public static class Functions
    {
        public static bool TestForTrue(int value) { return value != 0; }

        public static int BoolToInt(bool value) { return value ? 1 : 0; }

        public static int ToLongInteger(int value) { return value; }
    }
}
