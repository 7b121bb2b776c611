/*
 * Wraps one command feature node: Execute runs it and IsExecuteing polls whether it is still
 * running. Both return false instead of throwing when there is no node or the SDK call fails; the
 * exception goes to Catcher.Show. Dispose releases the node once, and after it every call returns
 * false.
 */
using System;

namespace ThridLibray
{
    internal class CommandParameter : ICommandParameter
    {
        private Dahua.LConv.CLC_CmdNode m_node;

        public CommandParameter(Dahua.LConv.CLC_CmdNode node)
        {
            m_node = node;
        }

        public virtual bool Execute()
        {
            try
            {
                if (m_node != null)
                {
                    return m_node.execute();
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return false;
        }

        /// <summary>
        /// False when the command has finished, or when its state cannot be read.
        /// </summary>
        public virtual bool IsExecuteing()
        {
            try
            {
                bool done = true;
                // isDone's own result says whether the state could be read; only then is done
                // used, inverted so that true means still running.
                if (m_node != null && m_node.isDone(out done))
                {
                    return !done;
                }
            }
            catch (Exception ex)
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
