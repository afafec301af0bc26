/*
 * Connects the G_CIQ service object to Crestron signals and parameters. LogosSimplSharpInitialize
 * creates the object, and LogosSplusInitialize builds the input, output and parameter tables.
 * FunctionMain subscribes to trigger events, waits for initialization, copies the port, passcode
 * and licence key, and counts how many of the 15 outputs are in use. That count bounds both the
 * labels sent to the object and the indexes the trigger handler will pulse, while the ENABLE input
 * switches the object on and off.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;

namespace UserModule_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00
{
    public class UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 : SplusObject
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this module class; it guards only the
        /// OnTrigger subscription in FUNCTION_FUNCTIONMAIN.
        /// </summary>
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        
        
        /// <summary>
        /// The digital input and the first digital output can both use id 0 because they are
        /// registered in separate lists; LABEL ids start at 13 and rise by one per label.
        /// </summary>
        private const uint ENABLE__DigitalInput__ = 0;
        private const uint TRIGGER__DigitalOutput__ = 0;
        private const uint SERVERPORT__Parameter__ = 10;
        private const uint PASSCODE__Parameter__ = 11;
        private const uint LICENCEKEY__Parameter__ = 12;
        private const uint LABEL__Parameter__ = 13;
        private DigitalInput ENABLE;
        private InOutArray<DigitalOutput> TRIGGER;
        private UShortParameter SERVERPORT;
        private StringParameter PASSCODE;
        private StringParameter LICENCEKEY;
        private InOutArray<StringParameter> LABEL;
        private Zenvatix.SimplSharp.ConnectIQ.ConnectIQ G_CIQ;
        /// <summary>
        /// Highest TRIGGER position whose signal is defined, found at startup, or 0 when none is;
        /// it limits both label setup and which trigger indexes get pulsed.
        /// </summary>
        private ushort G_MAXTRIGS;
        private SplusNVRAM _SplusNVRAM;
        /// <summary>
        /// Returns 1 for null and 0 otherwise, giving an integer result instead of a bool.
        /// </summary>
        public int IsNull(object obj)
        { 
            if ( obj == null )
            {
            return 1;
            }
            else
            {
            return 0;
            }
        }
        /// <summary>
        /// Runs when ENABLE goes high; any exception goes to ObjectCatchHandler, and the finally
        /// block completes the event whether or not Enable succeeds.
        /// </summary>
        private object ENABLE_OnPush_0(Object __EventInfo__)
        {
        SignalEventArgs args = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(args);
            __context__.SourceCodeLine = 134;
            __context__.SourceCodeLine = 135;
            G_CIQ.Enable ( ) ; 
            } 
            catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( args ); } 
        return this;
        }
        
    /// <summary>
    /// Runs when ENABLE goes low, with the same exception handling as the push handler.
    /// </summary>
    private object ENABLE_OnRelease_1(Object __EventInfo__)
    {
        SignalEventArgs args = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(args);
            __context__.SourceCodeLine = 140;
            __context__.SourceCodeLine = 141;
            G_CIQ.Disable ( ) ; 
            } 
            catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( args ); } 
        return this;
        }
        
    /// <summary>
    /// Attached to OnTrigger in FUNCTION_FUNCTIONMAIN; it has no catch, so an exception here
    /// propagates to whoever raised the event after the finally block runs.
    /// </summary>
    public void  ONTRIGGERHANDLER ( object __sender__, Zenvatix.SimplSharp.ConnectIQ.TriggerEventArgs ARGS )
        {
        ushort I = 0;
        
        try
        {
        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
        __context__.SourceCodeLine = 147;
        // Example: with G_MAXTRIGS at 4, index 3 pulses TRIGGER[3], while index 5 or 0 is ignored.
        I = (ushort) ( ARGS.Index ) ; 
        __context__.SourceCodeLine = 148;
        // Only indexes from 1 up to the counted maximum reach the 1-based output array.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (I >= 1 && I <= G_MAXTRIGS) )  ) ) 
            { 
            __context__.SourceCodeLine = 150;
            // Driving the output high and then straight back low produces one pulse per event
            // instead of a latched state.
            TRIGGER[ I ]  .Value = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 151;
            TRIGGER[ I ]  .Value = (ushort) ( 0 ) ; 
            } 
            
        }
        finally { ObjectFinallyHandler( ); }
        }
    /// <summary>
    /// Startup sequence: the handler is attached before any settings are copied, and Count is set
    /// before labels are sent, with both using the same G_MAXTRIGS.
    /// </summary>
    private ushort FUNCTION_FUNCTIONMAIN (  SplusExecutionContext __context__ ) 
        { 
        ushort I = 0;
        
        
        __context__.SourceCodeLine = 163;
        try { g_criticalSection.Enter();  G_CIQ.OnTrigger  += ONTRIGGERHANDLER; }
        finally { g_criticalSection.Leave(); }
        __context__.SourceCodeLine = 165;
        // Parameter values are read only after this call returns.
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 166;
        G_CIQ.ServerPort = SERVERPORT.Value ; 
        __context__.SourceCodeLine = 167;
        G_CIQ.Passcode = (string) ( PASSCODE .ToString() ) ; 
        __context__.SourceCodeLine = 168;
        G_CIQ.LicenceKey = (string) ( LICENCEKEY .ToString() ) ; 
        __context__.SourceCodeLine = 170;
        ushort __FN_FOREND_VAL__1 = (ushort)1;
        ushort __FN_FORINIT_VAL__1 = (ushort)15;
        // Counts down from 15 to 1 and stops at the first defined output; the step of -1 selects
        // the second half of the condition. Example: with outputs 1 to 4 wired, positions 15 to 5
        // fail and the break leaves 4. A gap below the highest wired output still counts, so
        // wiring only output 6 gives 6. With none defined, the loop steps past 1 and leaves 0.
        for ( G_MAXTRIGS  = (ushort)15
            ; (false) || (((Functions.ToLongInteger( -( 1 ) ) > 0) && (G_MAXTRIGS >= __FN_FORINIT_VAL__1) && (G_MAXTRIGS <= __FN_FOREND_VAL__1)) || ((Functions.ToLongInteger( -( 1 ) ) < 0) && (G_MAXTRIGS <= __FN_FORINIT_VAL__1) && (G_MAXTRIGS >= __FN_FOREND_VAL__1))); 
              G_MAXTRIGS  = (ushort) (G_MAXTRIGS + Functions.ToLongInteger( -( 1 ) )) ) 
            { 
            __context__.SourceCodeLine = 172;
            if ( Functions.TestForTrue  ( ( IsSignalDefined( TRIGGER[ G_MAXTRIGS ] ))  ) ) 
                { 
                __context__.SourceCodeLine = 173;
                break ; 
                } 
            
            __context__.SourceCodeLine = 170;
            } 
        __context__.SourceCodeLine = 175;
        G_CIQ.Count = G_MAXTRIGS ; 
        __context__.SourceCodeLine = 176;
        ushort __FN_FOREND_VAL__2 = (ushort)G_MAXTRIGS;
        ushort __FN_FORINIT_VAL__2 = (ushort)1;
        // Sends LABEL[1] through LABEL[G_MAXTRIGS]; with a count of 0 the condition fails at once
        // and no label is sent.
        for ( I  = (ushort)1
            ; (true) && (((Functions.ToLongInteger( 1 ) > 0) && (I >= __FN_FORINIT_VAL__2) && (I <= __FN_FOREND_VAL__2)) || ((Functions.ToLongInteger( 1 ) < 0) && (I <= __FN_FORINIT_VAL__2) && (I >= __FN_FOREND_VAL__2))); 
              I  = (ushort) (I + Functions.ToLongInteger( 1 )) ) 
            { 
            __context__.SourceCodeLine = 178;
            G_CIQ.SetLabel ( I, ((CrestronString)LABEL[ I ]).ToSimplSharpString()) ; 
            __context__.SourceCodeLine = 176;
            } 
        
        return (ushort)( 0 ) ; 
        }
        
    /// <summary>
    /// Exceptions from the startup sequence go to ObjectCatchHandler and are not rethrown; the
    /// passed object is returned either way.
    /// </summary>
    public override object FunctionMain (  object __obj__ ) 
        { 
        try
        {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            
            FUNCTION_FUNCTIONMAIN (  __context__ ) ; 
            
            
            }
            
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( ); } 
        return __obj__; 
            
        }
        
    public override void LogosSplusInitialize()
    {
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        _SplusNVRAM = new SplusNVRAM( this );
        ENABLE = new DigitalInput( ENABLE__DigitalInput__, this );
        m_DigitalInputList.Add( ENABLE__DigitalInput__, ENABLE );
        
        // Positions 1 to 15 hold outputs with ids 0 to 14; the array is 1-based, so the handler
        // and both startup loops never use index 0.
        TRIGGER = new InOutArray<DigitalOutput>( 15, this );
        for( uint i = 0; i < 15; i++ )
        {
            TRIGGER[i+1] = new DigitalOutput( TRIGGER__DigitalOutput__ + i, this );
            m_DigitalOutputList.Add( TRIGGER__DigitalOutput__ + i, TRIGGER[i+1] );
        }
        
        SERVERPORT = new UShortParameter( SERVERPORT__Parameter__, this );
        m_ParameterList.Add( SERVERPORT__Parameter__, SERVERPORT );
        
        PASSCODE = new StringParameter( PASSCODE__Parameter__, this );
        m_ParameterList.Add( PASSCODE__Parameter__, PASSCODE );
        
        LICENCEKEY = new StringParameter( LICENCEKEY__Parameter__, this );
        m_ParameterList.Add( LICENCEKEY__Parameter__, LICENCEKEY );
        
        LABEL = new InOutArray<StringParameter>( 15, this );
        for( uint i = 0; i < 15; i++ )
        {
            // Each label gets its own id from 13 to 27, and every label also receives the base id
            // 13 as its second argument.
            LABEL[i+1] = new StringParameter( LABEL__Parameter__ + i, LABEL__Parameter__, this );
            m_ParameterList.Add( LABEL__Parameter__ + i, LABEL[i+1] );
        }
        
        
        // ENABLE's level maps directly onto the object: push calls Enable and release calls
        // Disable.
        ENABLE.OnDigitalPush.Add( new InputChangeHandlerWrapper( ENABLE_OnPush_0, false ) );
        ENABLE.OnDigitalRelease.Add( new InputChangeHandlerWrapper( ENABLE_OnRelease_1, false ) );
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        // The NVRAM structure declares no fields, so nothing is kept in it.
        NVRAM = _SplusNVRAM;
        
    }
    
    public override void LogosSimplSharpInitialize()
    {
        // This is the single object that both ENABLE handlers, the trigger subscription and
        // FunctionMain act on.
        G_CIQ  = new Zenvatix.SimplSharp.ConnectIQ.ConnectIQ();
        
    }
    
    public UserModuleClass_GARMIN_CONNECTIQ_TRIGGERS__ZENVATIX__V1_00 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ){}
    
    
    
    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ){}
        
        
    }
    
    /// <summary>
    /// Wraps CEvent so that Reset, Set and Wait return 1 or 0 instead of a bool.
    /// </summary>
    public class __CEvent__ : CEvent
    {
        public __CEvent__() : base() {}
        public void Close() { base.Close(); }
        
        public int Reset() { return base.Reset() ? 1 : 0; }
        
        public int Set() { return base.Set() ? 1 : 0; }
        
        public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
        
    }
    
    /// <summary>
    /// Wraps CMutex the same way: WaitForMutex returns 1 on success and 0 otherwise.
    /// </summary>
    public class __CMutex__ : CMutex
    {
        public __CMutex__() : base() {}
        public void Close() { base.Close(); }
        
        public void ReleaseMutex() { base.ReleaseMutex(); }
        
        public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
        
    }
    
}

}
