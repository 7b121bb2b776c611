/*
 * Wraps one enumeration feature node, reading and writing its value as the entry's text and
 * listing the entries the node offers. CanSetValue and GetAllValuesEx both build on GetAllValues,
 * so each call asks the node for its entries again. Failures go to Catcher.Show and become false,
 * an empty string or an empty list. StringItem only holds one entry's text for GetAllValuesEx.
 */
using System;
using System.Collections.Generic;

namespace ThridLibray
{
    internal class EnumParameter : IEnumParameter
    {
        private Dahua.LConv.CLC_EnumNode m_node;

        public EnumParameter(Dahua.LConv.CLC_EnumNode node)
        {
            m_node = node;
        }

        /// <summary>
        /// True when value is one of the entries the node offers.
        /// </summary>
        public virtual bool CanSetValue(string value)
        {
            // List.Contains compares strings ordinally and case-sensitively, so "on" does not
            // match an entry "On"; after Dispose the list is empty and this is always false.
            return GetAllValues().Contains(value);
        }

        public virtual IStringItem[] GetAllValuesEx()
        {
            List<string> values = GetAllValues();
            // Items keep the node's entry order; no entries give an empty array, not null.
            IStringItem[] items = new IStringItem[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                items[i] = new StringItem(values[i]);
            }
            return items;
        }

        /// <summary>
        /// Returns an empty string when there is no node or the read fails.
        /// </summary>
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
                    // No check against the entries is made here; CanSetValue is the separate
                    // check, and the node's own result is returned.
                    return m_node.setValue(value);
                }
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list when there is no node or the read fails.
        /// </summary>
        public virtual List<string> GetAllValues()
        {
            // This empty list is what comes back when there is no node.
            List<string> values = new List<string>();
            try
            {
                if (m_node != null)
                {
                    m_node.getEntries(out values);
                }
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }
            return values;
        }

        public virtual void Dispose()
        {
            // After Dispose the node is null, so the readers return empty results and SetValue
            // returns false.
            if (m_node != null)
            {
                m_node.Dispose();
                m_node = null;
            }
        }
    }

    internal class StringItem : IStringItem
    {
        private string m_item;

        public StringItem(string item)
        {
            m_item = item;
        }

        public virtual string Item
        {
            get { return m_item; }
            set { m_item = value; }
        }
    }
}
