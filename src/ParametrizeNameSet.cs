/*
 * Typed names for camera features. Each name class carries only the feature's text, and its
 * interface type chooses which ParameterCollection indexer, and so which kind of wrapper, the name
 * gets. ParametrizeNameSet holds shared instances for the trigger, acquisition and user set
 * features, and the static classes at the end hold entry texts for those enumeration features.
 */
namespace ThridLibray
{
    /// <summary>
    /// Feature names the library uses; the name classes below let a caller name any other feature.
    /// </summary>
    public class ParametrizeNameSet
    {
        /// <summary>
        /// Each field is built once and shared; that is harmless because a name's text is set only
        /// in its constructor and has no setter.
        /// </summary>
        public static readonly IEnumName TriggerSelector = new EnumName("TriggerSelector");
        public static readonly IEnumName TriggerMode = new EnumName("TriggerMode");
        public static readonly IEnumName TriggerSource = new EnumName("TriggerSource");
        public static readonly ICommandName TriggerSoftware = new CommandName("TriggerSoftware");
        public static readonly IEnumName AcquisitionMode = new EnumName("AcquisitionMode");
        /// <summary>
        /// AcquisitionFrameCount is an integer feature, so it goes through IntegerName and the
        /// integer indexer.
        /// </summary>
        public static readonly IIntegerName AcquisitionFrameCount = new IntegerName("AcquisitionFrameCount");
        public static readonly ICommandName AcquisitionStart = new CommandName("AcquisitionStart");
        public static readonly IEnumName UserSetSelector = new EnumName("UserSetSelector");
        public static readonly ICommandName UserSetLoad = new CommandName("UserSetLoad");
        public static readonly ICommandName UserSetSave = new CommandName("UserSetSave");
    }

    /// <summary>
    /// The text is stored without a null or empty check and goes straight to the node constructor.
    /// </summary>
    public class BooleanName : IBooleanName
    {
        private string m_name;
        public BooleanName(string name) { m_name = name; }
        public virtual string Name { get { return m_name; } }
    }

    public class CommandName : ICommandName
    {
        private string m_name;
        public CommandName(string name) { m_name = name; }
        public virtual string Name { get { return m_name; } }
    }

    public class EnumName : IEnumName
    {
        private string m_name;
        public EnumName(string name) { m_name = name; }
        public virtual string Name { get { return m_name; } }
    }

    public class FloatName : IFloatName
    {
        private string m_name;
        public FloatName(string name) { m_name = name; }
        public virtual string Name { get { return m_name; } }
    }

    public class IntegerName : IIntegerName
    {
        private string m_name;
        public IntegerName(string name) { m_name = name; }
        public virtual string Name { get { return m_name; } }
    }

    public class StringName : IStringName
    {
        private string m_name;
        public StringName(string name) { m_name = name; }
        public virtual string Name { get { return m_name; } }
    }

    /// <summary>
    /// These texts are compared with the camera's entries exactly, since EnumParameter.CanSetValue
    /// uses List.Contains, so case must match.
    /// </summary>
    internal static class TriggerSelectorEnum
    {
        public const string FrameStart = "FrameStart";
        public const string AcquisitionStart = "AcquisitionStart";
    }

    internal static class TriggerModeEnum
    {
        public const string Off = "Off";
        public const string On = "On";
    }

    internal static class AcquisitionModeEnum
    {
        public const string MultiFrame = "MultiFrame";
    }
}
