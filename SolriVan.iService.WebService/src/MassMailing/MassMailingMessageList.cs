/*
 * Plain record describing one message: its identifier, name, topic name, segment identifier and a
 * secure flag.
 */
using System.Xml.Serialization;





namespace SolriVan.iService.WebService.Services.MassMailing
{
    public class MassMailingMessageList
    {
        public string messageID;
        public string name;
        public string topicName;
        public string segmentID;
        public bool isSecure;
    }
}
