/*
 * Holds one release record as a data contract, with an integer version and four string fields,
 * each marked as a data member so a data contract serializer reads and writes it.
 */
using System.Xml.Serialization;

namespace UpdateAppLibrary
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class YAppRelease
    {
        [System.Runtime.Serialization.DataMemberAttribute]
        public int version;
        [System.Runtime.Serialization.DataMemberAttribute]
        public string pub_ver;
        [System.Runtime.Serialization.DataMemberAttribute]
        public string link;
        [System.Runtime.Serialization.DataMemberAttribute]
        public string date;
        [System.Runtime.Serialization.DataMemberAttribute]
        public string what;
    }
}
