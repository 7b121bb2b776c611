/*
 * Switches a camera between free running, single-frame triggering and multi-frame triggering by
 * writing named parameters through an IParameterCollection. The private IsFrameStartOn and
 * IsAcquisitionStartOn checks write TriggerSelector before they read TriggerMode, so each check
 * also leaves its trigger selected. As a result, every TriggerMode write below depends on which
 * check ran just before it. Open picks a mode, sets the trigger source and caches the
 * software-trigger command that ExecuteSoftwareTrigger runs, and Close turns both triggers off.
 * IsOpen reports a flag kept by these calls, not a fresh camera read.
 */
using System;

namespace ThridLibray
{
    internal class Trigger : ITrigger
    {
        private IParameterCollection m_ParamCollection;
        /// <summary>
        /// Initialised from the camera in the constructor, then changed only by OpenTrigger and
        /// Close.
        /// </summary>
        private bool m_bTriggerOn;
        private ICommandParameter m_TriggerCommand;

        public Trigger(IParameterCollection pCollection)
        {
            m_ParamCollection = pCollection;
            // Because of ||, IsFrameStartOn is read only when AcquisitionStart triggering is off,
            // so the selector is left on whichever trigger was checked last.
            m_bTriggerOn = IsAcquisitionStartOn || IsFrameStartOn;
        }

        public virtual bool IsOpen
        {
            get
            {
                return m_bTriggerOn;
            }
        }

        /// <summary>
        /// Reading this property changes the camera: it selects FrameStart. It returns false if
        /// that selection fails, if TriggerMode reads back empty, or if the mode is not On.
        /// </summary>
        private bool IsFrameStartOn
        {
            get
            {
                bool bRet = false;
                using (IEnumParameter pTriggerSelector = m_ParamCollection[ParametrizeNameSet.TriggerSelector])
                {
                    bRet = pTriggerSelector.SetValue(TriggerSelectorEnum.FrameStart);
                }
                if (!bRet)
                    return false;
                string value = string.Empty;
                using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                {
                    value = pTriggerMode.GetValue();
                }
                if (value == string.Empty)
                    return false;
                return (value.CompareTo(TriggerModeEnum.On) == 0);
            }
        }

        /// <summary>
        /// For example, with AcquisitionStart triggering on, the first check leaves
        /// AcquisitionStart selected and TriggerMode is set Off on it. The second check then
        /// selects FrameStart, finds it off and sets TriggerMode On there. Any failed write returns
        /// false.
        /// </summary>
        public virtual bool OpenSingleFrameTrigger()
        {
            bool bRet = true;
            if (IsAcquisitionStartOn)
            {
                using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                {
                    bRet = pTriggerMode.SetValue(TriggerModeEnum.Off);
                }
                if (!bRet)
                    return false;
            }
            if (!IsFrameStartOn)
            {
                using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                {
                    bRet = pTriggerMode.SetValue(TriggerModeEnum.On);
                }
                if (!bRet)
                    return false;
            }

            return bRet;
        }

        private bool IsAcquisitionStartOn
        {
            get
            {
                bool bRet = false;
                using (IEnumParameter pTriggerSelector = m_ParamCollection[ParametrizeNameSet.TriggerSelector])
                {
                    bRet = pTriggerSelector.SetValue(TriggerSelectorEnum.AcquisitionStart);
                }
                if (!bRet)
                    return false;
                string value = string.Empty;
                using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                {
                    value = pTriggerMode.GetValue();
                }
                if (value == string.Empty)
                    return false;
                return (value.CompareTo(TriggerModeEnum.On) == 0);
            }
        }

        /// <summary>
        /// Mirror of OpenSingleFrameTrigger: FrameStart triggering is turned off while it is
        /// selected, then AcquisitionStart is selected and turned on.
        /// </summary>
        public virtual bool OpenMultiFrameTrigger()
        {
            bool bRet = true;
            if (IsFrameStartOn)
            {
                using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                {
                    bRet = pTriggerMode.SetValue(TriggerModeEnum.Off);
                }
                if (!bRet)
                    return false;
            }
            if (!IsAcquisitionStartOn)
            {
                using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                {
                    bRet = pTriggerMode.SetValue(TriggerModeEnum.On);
                }
                if (!bRet)
                    return false;
            }

            return bRet;
        }

        /// <summary>
        /// The frame count is written before AcquisitionMode is switched to MultiFrame. A failure
        /// at either step returns false and leaves earlier writes in place.
        /// </summary>
        private bool SetMultiFrameConfig(int count)
        {
            bool bRet = false;
            using (IIntegraParameter pFrameCount = m_ParamCollection[ParametrizeNameSet.AcquisitionFrameCount])
            {
                bRet = pFrameCount.SetValue(count);
            }
            if (!bRet)
                return false;

            using (IEnumParameter pAcquisitionMode = m_ParamCollection[ParametrizeNameSet.AcquisitionMode])
            {
                bRet = pAcquisitionMode.SetValue(AcquisitionModeEnum.MultiFrame);
            }
            if (!bRet)
                return false;

            return bRet;
        }

        /// <summary>
        /// A TriggerFrameEnum value other than the two handled leaves bRet false, so the method
        /// returns false. For Open(source, 3), the order is: OpenMultiFrameTrigger, then
        /// AcquisitionFrameCount 3 and MultiFrame mode, then TriggerSource. Only after that is the
        /// command cached and m_bTriggerOn set.
        /// </summary>
        private bool OpenTrigger(string source, TriggerFrameEnum type, int count)
        {
            if (m_ParamCollection == null)
                return false;
            bool bRet = false;
            switch (type)
            {
                case TriggerFrameEnum.SignalFrameTrigger:
                    bRet = OpenSingleFrameTrigger();
                    break;
                case TriggerFrameEnum.MultiFrameTrigger:
                    bRet = OpenMultiFrameTrigger();
                    if (!bRet)
                        return false;
                    bRet = SetMultiFrameConfig(count);
                    break;
            }
            if (!bRet)
                return false;
            using (IEnumParameter pTriggerSource = m_ParamCollection[ParametrizeNameSet.TriggerSource])
            {
                bRet = pTriggerSource.SetValue(source);
            }
            if (!bRet)
                return false;
            // Cached for ExecuteSoftwareTrigger; opening again disposes the previous one first.
            if (m_TriggerCommand != null)
            {
                m_TriggerCommand.Dispose();
            }
            m_TriggerCommand = m_ParamCollection[ParametrizeNameSet.TriggerSoftware];
            m_bTriggerOn = true;
            return bRet;
        }

        /// <summary>
        /// Executes the AcquisitionStart command. An exception goes to Catcher.Show and leaves the
        /// result false.
        /// </summary>
        public virtual bool Start()
        {
            bool bRet = false;
            try
            {
                using (ICommandParameter pAcquisitionStart = m_ParamCollection[ParametrizeNameSet.AcquisitionStart])
                {
                    bRet = pAcquisitionStart.Execute();
                }
                if (!bRet)
                    return false;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Single-frame path; OpenTrigger does not use the count of 1 in this mode.
        /// </summary>
        public virtual bool Open(string source)
        {
            try
            {
                return OpenTrigger(source, TriggerFrameEnum.SignalFrameTrigger, 1);
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return false;
        }

        public virtual bool Open(string source, int frameCount)
        {
            try
            {
                return OpenTrigger(source, TriggerFrameEnum.MultiFrameTrigger, frameCount);
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return false;
        }

        /// <summary>
        /// Each check selects its trigger before the Off write, so both FrameStart and
        /// AcquisitionStart triggering end up off. m_bTriggerOn is cleared only when every needed
        /// write succeeds. The cached software-trigger command is kept.
        /// </summary>
        public virtual bool Close()
        {
            bool bRet = true;
            try
            {
                if (IsFrameStartOn)
                {
                    using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                    {
                        bRet = pTriggerMode.SetValue(TriggerModeEnum.Off);
                    }
                    if (!bRet)
                        return false;
                }
                if (IsAcquisitionStartOn)
                {
                    using (IEnumParameter pTriggerMode = m_ParamCollection[ParametrizeNameSet.TriggerMode])
                    {
                        bRet = pTriggerMode.SetValue(TriggerModeEnum.Off);
                    }
                    if (!bRet)
                        return false;
                }
                m_bTriggerOn = false;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Runs the command cached by the last successful Open; when none is cached, the result
        /// stays true.
        /// </summary>
        public virtual bool ExecuteSoftwareTrigger()
        {
            bool bRet = true;

            try
            {
                if (m_TriggerCommand != null)
                {
                    bRet = m_TriggerCommand.Execute();
                }
                if (!bRet)
                    return false;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Releases only the cached command, not the parameter collection passed to the
        /// constructor.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_TriggerCommand != null)
            {
                m_TriggerCommand.Dispose();
                m_TriggerCommand = null;
            }
        }

    }
}
