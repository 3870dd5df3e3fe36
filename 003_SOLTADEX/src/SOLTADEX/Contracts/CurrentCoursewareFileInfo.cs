/*
 * Describes the current courseware as a file name or URL plus the ID of the user managing it.
 * ToTagString serializes the instance to XML and AES-encrypts it into a string. The tag-string
 * constructor decrypts with the same key, deserializes into a temporary instance and copies both
 * fields, so the two methods round-trip.
 */
namespace SOLTADEX.Contracts
{
    public class CurrentCoursewareFileInfo
    {
        public string FileNameOrUrl;
        public string ManagerUserID;
    
        public CurrentCoursewareFileInfo()
        {
        }

        public CurrentCoursewareFileInfo(string fileNameOrUrl,string managerUserID)
        {
            this.FileNameOrUrl = fileNameOrUrl;
            this.ManagerUserID = managerUserID ;       
        }
        public CurrentCoursewareFileInfo(string tagStr)
        {
            string xml = ESBasic.Security.CommonDecrypter.DeAES(tagStr, "<aes-key-placeholder>");
            CurrentCoursewareFileInfo inst = ESBasic.Helpers.ObjectHelper.XmlDeserialize<CurrentCoursewareFileInfo>(xml);
            // The fields are copied one by one because a constructor cannot replace this with the
            // deserialized instance.
            this.FileNameOrUrl = inst .FileNameOrUrl ;
            this.ManagerUserID = inst .ManagerUserID ;
        }

        public string ToTagString()
        {
            string xml = ESBasic.Helpers.ObjectHelper.XmlSerialize(this);
            return ESBasic.Security.CommonEncrypter.EnAES(xml, "<aes-key-placeholder>");
        }
    }
}
