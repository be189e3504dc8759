/*
 * Plain record of one mailing's identifier, name, topic name and description, held in public
 * fields.
 */
using System.Xml.Serialization;


namespace SolriVan.iService.WebService.Services.MassMailing
{
    public class MassMailingMailingList
    {
        public string mailingID;
        public string name;
        public string topicName;
        public string description;
    }
}
