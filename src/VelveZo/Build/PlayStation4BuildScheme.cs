/*
 * ScriptableObject asset holding PlayStation 4 build options, created from the build-scheme asset
 * menu. Each option is a serialized field hidden from the default inspector, so it is saved with
 * the asset but is reachable in code only through its matching property. Each property reads or
 * writes its field directly, with no checks. _ps4Subtarget has no property in this class.
 */
using UnityEngine;

namespace VelveZo.Build
{
    [CreateAssetMenu(menuName = "VelveZo/Build Scheme/PlayStation 4", order = 1000)]
    public class PlayStation4BuildScheme : BuildScheme
    {
        // These changing anything is pretty much a dumb idea

        [SerializeField]
        [HideInInspector]
        int _ps4Subtarget = 0; // 0 - Common, 1 - AddCont

        [SerializeField]
        [HideInInspector]
        bool _ps4IsPatch = false;

        [SerializeField]
        [HideInInspector]
        bool _ps4ForceInstallation = true;

        /// <summary>
        /// Kept as text rather than a number, so the value is stored exactly as typed, e.g. "1.01".
        /// </summary>
        [SerializeField]
        [HideInInspector]
        string _ps4ApplicationVersion = "1.01";

        /// <summary>
        /// Stored as given; nothing in this class checks its format.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        string _ps4ContentID = "AA0000-AAAA00000_00_1234567890555555";

        /// <summary>
        /// This and the three path and string fields below start empty, and their setters accept
        /// any string, null included.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        string _ps4NPTitleDatPath = string.Empty;

        [SerializeField]
        [HideInInspector]
        string _ps4NPSecret = string.Empty;

        [SerializeField]
        [HideInInspector]
        string _ps4PatchBaseAppPath = string.Empty;

        [SerializeField]
        [HideInInspector]
        string _ps4PatchLastQAApprovedPath = string.Empty;

        /// <summary>
        /// The properties below pass values straight through to their hidden fields and are the
        /// only way this class exposes them.
        /// </summary>
        public bool ps4ForceInstallation
        {
            set
            {
                _ps4ForceInstallation = value;
            }
            get
            {
                return _ps4ForceInstallation;
            }
        }

        public string ps4ApplicationVersion
        {
            set
            {
                _ps4ApplicationVersion = value;
            }
            get
            {
                return _ps4ApplicationVersion;
            }
        }

        public string ps4ContentID
        {
            set
            {
                _ps4ContentID = value;
            }
            get
            {
                return _ps4ContentID;
            }
        }

        public string ps4NPSecret
        {
            set
            {
                _ps4NPSecret = value;
            }
            get
            {
                return _ps4NPSecret;
            }
        }

        public string ps4NPTitleDatPath
        {
            set
            {
                _ps4NPTitleDatPath = value;
            }
            get
            {
                return _ps4NPTitleDatPath;
            }
        }

        public bool ps4IsPatch
        {
            set
            {
                _ps4IsPatch = value;
            }
            get
            {
                return _ps4IsPatch;
            }
        }

        public string ps4PatchBaseAppPath
        {
            set
            {
                _ps4PatchBaseAppPath = value;
            }
            get
            {
                return _ps4PatchBaseAppPath;
            }
        }

        public string ps4PatchLastQAApprovedPath
        {
            set
            {
                _ps4PatchLastQAApprovedPath = value;
            }
            get
            {
                return _ps4PatchLastQAApprovedPath;
            }
        }
    }
}
