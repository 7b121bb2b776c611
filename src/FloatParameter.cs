using System;

namespace ThridLibray
{
    /// <summary>
    /// Wraps one floating point camera setting node; every getter returns 0 when the node is null
    /// or after Dispose.
    /// </summary>
    internal class FloatParameter : IFloatParameter
    {
        private Dahua.LConv.CLC_DoubleNode m_node;

        public FloatParameter(Dahua.LConv.CLC_DoubleNode node)
        {
            m_node = node;
        }

        public virtual double GetMaximum()
        {
            // A result of 0 cannot be told apart from a real limit of 0.
            double dMaxValue = 0;
            try
            {
                if (m_node != null)
                {
                    // The boxed 0.0 is what gets converted if the node leaves value unchanged.
                    ValueType value = 0.0;
                    m_node.getMaxVal(ref value);
                    dMaxValue = Convert.ToDouble(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }
            return dMaxValue;
        }

        public virtual double GetMinimum()
        {
            double dMinValue = 0;
            try
            {
                if (m_node != null)
                {
                    ValueType value = 0.0;
                    m_node.getMinVal(ref value);
                    dMinValue = Convert.ToDouble(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }
            return dMinValue;
        }

        public virtual double GetValue()
        {
            double dValue = 0;
            try
            {
                if (m_node != null)
                {
                    ValueType value = 0.0;
                    m_node.getValue(ref value);
                    dValue = Convert.ToDouble(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }
            return dValue;
        }

        public virtual bool SetValue(double value)
        {
            try
            {
                if (m_node != null)
                {
                    // The value is not checked against GetMinimum or GetMaximum here; the node's
                    // own result decides.
                    return m_node.setValue(value);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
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
