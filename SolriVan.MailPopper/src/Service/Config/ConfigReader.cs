/*
 * Reads an XML configuration file that lists master database connections into a Service object.
 * ReadConfig opens the file read-only while still allowing other writers, loads it into an
 * XmlDocument, and walks the children of the root's databases element. It copies each database
 * element's four attributes into a Database and adds it to settings.databases. Errors are routed
 * through the IError passed in, and its return value becomes ReadConfig's result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using SolriVan.Shared;

namespace SolriVan.MailPopper.Service.Config
{
    public class Service
    {
        public List <Database> databases = new List <Database>();
    }
    public class Database
    {
        public string serverName;
        public string databaseName;
        public string userName;
        public string password;
    }

    public class Config
    {
        /// <summary>
        /// Reads each database element's server, name, userID and password attributes. Elements
        /// with other names are skipped. A missing attribute fails the whole read, and settings may
        /// then hold a partial list.
        /// </summary>
        public static bool ReadConfig(string fileName, ref Service settings, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameReadConfig);
            try
            {
                // settings is replaced before anything is read, so a caller's earlier list is
                // discarded even when the read fails.
                settings = new Service();
                using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (stream == null)
                        return ierror.InternalError(context, "Failed to open configuration file: {0}", fileName);
                    XmlDocument xmlDoc = new XmlDocument();
                    try
                    {
                        xmlDoc.Load(stream);
                    }
                    catch (Exception e)
                    {
                        return ierror.ExceptionError(context, e); ;
                    }
                    // Throws if the root element has no databases child; the outer catch reports
                    // it as an error.
                    foreach (XmlNode node in xmlDoc.DocumentElement["databases"].ChildNodes)
                    {
                        // Comment and text nodes are named "#comment" and "#text", so this check
                        // also skips them before their Attributes are touched.
                        if (node.Name.CompareTo("database") == 0)
                        {
                            Database database = new Database();
                            try
                            {
                                // A missing attribute makes the indexer yield null, so reading
                                // Value throws and the catch below ends the read.
                                database.serverName = node.Attributes["server"].Value;
                                database.databaseName = node.Attributes["name"].Value;
                                database.userName = node.Attributes["userID"].Value;
                                database.password = node.Attributes["password"].Value;
                            }
                            catch (Exception e) { return ierror.ExceptionError(context, e); }
                            // A database is added only after all four attributes have been read.
                            settings.databases.Add(database);
                        }
                    }
                }
                return true;
            }
            catch(Exception e) { return ierror.ExceptionError(context, e); }
        }
        /// <summary>
        /// Context takes this name by ref, so it has to be a field.
        /// </summary>
        private static string nameReadConfig = nameof(ReadConfig);
    }
}
