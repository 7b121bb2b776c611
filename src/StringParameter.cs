/*
 * Wraps one string node for reading and writing a text parameter. GetValue returns an empty string
 * and SetValue returns false when the node is missing or the node call throws; the exception goes
 * to Catcher.Show. The node is also missing after Dispose has cleared it.
 */
using System;

namespace ThridLibray
{
    internal class StringParameter : IStringParameter
    {
        private Dahua.LConv.CLC_StringNode m_node;

        public StringParameter(Dahua.LConv.CLC_StringNode node)
        {
            m_node = node;
        }

        public virtual string GetValue()
        {
            string strValue = string.Empty;
            try
            {
                if (m_node != null)
                {
                    m_node.getValue(out strValue);
                }
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }
            return strValue;
        }

        public virtual bool SetValue(string value)
        {
            try
            {
                if (m_node != null)
                {
                    return m_node.setValue(value);
                }
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }
            return false;
        }

        public virtual void Dispose()
        {
            if (m_node != null)
            {
                m_node.Dispose();
                m_node = null;
            }
        }
    }
}
