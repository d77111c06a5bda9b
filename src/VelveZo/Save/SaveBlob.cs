using VelveZo.Core;

namespace VelveZo.Save
{
    public class SaveBlob
    {
        public DataHelper data;
        
        /// <summary>
        /// data may be left unset by the key-only constructor.
        /// </summary>
        public SaveBlob(string blobKey, DataHelper blobData)
        {
            _saveKey = blobKey;
            data = blobData;
        }

        public SaveBlob(string blobKey)
        {
            _saveKey = blobKey;
        }

        public string saveKey
        {
            get { return _saveKey; }
        }

        /// <summary>
        /// An optional byte array to provide binary data.
        /// </summary>
        /// <value>The binary data.</value>
        public byte[] byteData { get { return null; } }
        /// <summary>
        /// Backing field for saveKey. It is public, so the key can also be changed directly.
        /// </summary>
        public string _saveKey = string.Empty;
    }
}
