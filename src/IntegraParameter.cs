/*
 * Wraps a native integer node and reads its maximum, minimum and current values or writes a new
 * value. A missing node gives 0 or false. Each getter lets the node fill a boxed ValueType by
 * reference and converts the result with Convert.ToInt64. Exceptions go to Catcher.Show, which
 * throws again, so the default return after a catch is not reached on failure.
 */
using System;
namespace ThridLibray
{
    internal class IntegraParameter : IIntegraParameter, IDisposable
    {
        private Dahua.LConv.CLC_IntNode m_node;

        public IntegraParameter(Dahua.LConv.CLC_IntNode node)
        {
            m_node = node;
        }

        public virtual Int64 GetMaximum()
        {
            Int64 iMaxValue = 0;
            try
            {
                if (m_node != null)
                {
                    // Because the box starts as 0L, the result stays 0 if the node leaves it
                    // unchanged.
                    ValueType value = 0L;
                    m_node.getMaxVal(ref value);
                    // Convert.ToInt64 accepts any numeric type the node stores in the box and
                    // throws if the value does not fit.
                    iMaxValue = Convert.ToInt64(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }

            return iMaxValue;
        }


        public virtual Int64 GetMinimum()
        {
            Int64 iMinValue = 0;
            try
            {
                if (m_node != null)
                {
                    ValueType value = 0L;
                    m_node.getMinVal(ref value);
                    iMinValue = Convert.ToInt64(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }

            return iMinValue;
        }


        public virtual Int64 GetValue()
        {
            Int64 iValue = 0;
            try
            {
                if (m_node != null)
                {
                    ValueType value = 0L;
                    m_node.getValue(ref value);
                    iValue = Convert.ToInt64(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }

            return iValue;
        }

        public virtual bool SetValue(Int64 value)
        {
            try
            {
                if (m_node != null)
                {

                    // The node's own success flag is returned as is.
                    return m_node.setValue(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }

            return false;
        }

        /// <summary>
        /// Setting m_node to null makes a second Dispose a no-op, and later calls return 0 or
        /// false.
        /// </summary>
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
