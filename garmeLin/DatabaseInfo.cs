/*
 * Serializable value struct bundling a database name, an MD5 string and a long file size.
 */
using System;


namespace garmeLin
{

    [Serializable]
    public struct DatabaseInfo
    {
        public string DatabaseName;
        public string DatabaseMD5;
        public long FileSize;
    }
}
