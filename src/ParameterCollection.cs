/*
 * Turns a typed feature name into the matching parameter wrapper, over a node built from the
 * camera handle and the name's text. The static type of the name picks the indexer, so a FloatName
 * yields an IFloatParameter. Nothing is cached: two reads of the same name make two separate
 * nodes.
 */
using System;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Each indexer call returns a new wrapper on a new SDK node, which the caller disposes.
    /// </summary>
    internal class ParameterCollection : IParameterCollection
    {
        private CLC_Camera m_camera;

        public ParameterCollection(CLC_Camera camera)
        {
            m_camera = camera;
        }

        public virtual IBooleanParameter this[IBooleanName name]
        {
            get { return new BooleanParameter(new CLC_BoolNode(m_camera, name.Name)); }
        }

        public virtual ICommandParameter this[ICommandName name]
        {
            get { return new CommandParameter(new CLC_CmdNode(m_camera, name.Name)); }
        }

        public virtual IEnumParameter this[IEnumName name]
        {
            get { return new EnumParameter(new CLC_EnumNode(m_camera, name.Name)); }
        }

        public virtual IFloatParameter this[IFloatName name]
        {
            get { return new FloatParameter(new CLC_DoubleNode(m_camera, name.Name)); }
        }

        public virtual IIntegraParameter this[IIntegerName name]
        {
            get { return new IntegraParameter(new CLC_IntNode(m_camera, name.Name)); }
        }

        public virtual IStringParameter this[IStringName name]
        {
            get { return new StringParameter(new CLC_StringNode(m_camera, name.Name)); }
        }

        public virtual void Dispose()
        {
            // Only the reference is dropped; the camera itself is not disposed here.
            m_camera = null;
        }
    }
}
