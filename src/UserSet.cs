/*
 * Reads and switches the camera's user set through an enumeration selector, and loads or saves a
 * set by running a command feature. Each access takes a new wrapper from the ParameterCollection
 * and disposes it at once. UserSetType values map to entry texts by position in s_SetNames, so the
 * enum values from userSetDefault up to userSetInvalid must line up with that array's indices.
 */
using System;

namespace ThridLibray
{
    /// <summary>
    /// User sets through the camera's UserSetSelector, UserSetLoad and UserSetSave features;
    /// UserSetType values index the selector's entry names.
    /// </summary>
    internal class UserSet : IUserSet
    {
        /// <summary>
        /// Index i holds the entry text for (UserSetType)i; for example, index 1 is "UserSet1".
        /// </summary>
        private static readonly string[] s_SetNames = { "Default", "UserSet1", "UserSet2" };
        private IParameterCollection m_ParamCollection;

        public UserSet(Dahua.LConv.CLC_Camera camera)
        {
            m_ParamCollection = new ParameterCollection(camera);
        }

        public virtual UserSetType Current
        {
            get
            {
                using (IEnumParameter pSelector = m_ParamCollection[ParametrizeNameSet.UserSetSelector])
                {
                    int idx = Array.IndexOf(s_SetNames, pSelector.GetValue());
                    // A selector text not in the list, including the empty string from a failed
                    // read, gives -1 and so userSetInvalid.
                    return idx < 0 ? UserSetType.userSetInvalid : (UserSetType)idx;
                }
            }
            set
            {
                // Select's result is discarded; reading Current back shows whether the switch
                // took.
                Select(value);
            }
        }

        private bool Select(UserSetType type)
        {
            // Values outside the range are rejected before they can index s_SetNames, and the
            // camera is not touched.
            if (type < UserSetType.userSetDefault || type >= UserSetType.userSetInvalid)
                return false;
            using (IEnumParameter pSelector = m_ParamCollection[ParametrizeNameSet.UserSetSelector])
            {
                return pSelector.SetValue(s_SetNames[(int)type]);
            }
        }

        /// <summary>
        /// Loads the set that Current selects.
        /// </summary>
        public virtual bool Restore()
        {
            using (ICommandParameter pLoad = m_ParamCollection[ParametrizeNameSet.UserSetLoad])
            {
                // The selector is left as it is, so this loads whatever set Current reports.
                return pLoad.Execute();
            }
        }

        /// <summary>
        /// Selects type, which becomes Current, and stores the camera's values in it.
        /// </summary>
        public virtual bool Save(UserSetType type)
        {
            // If the selection fails, nothing is saved.
            if (!Select(type))
                return false;
            using (ICommandParameter pSave = m_ParamCollection[ParametrizeNameSet.UserSetSave])
            {
                return pSave.Execute();
            }
        }

        public virtual bool IsAvailable()
        {
            using (IEnumParameter pSelector = m_ParamCollection[ParametrizeNameSet.UserSetSelector])
            {
                // A missing feature or a failed read gives an empty list, and so false.
                return pSelector.GetAllValues().Count > 0;
            }
        }

        public virtual void Dispose()
        {
            if (m_ParamCollection != null)
            {
                // The collection's Dispose drops its camera reference without disposing the
                // camera.
                m_ParamCollection.Dispose();
                m_ParamCollection = null;
            }
        }
    }
}
