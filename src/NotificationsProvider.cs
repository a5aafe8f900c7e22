/*
 * Reads, appends and removes StorageEvent entries in an XML file under the user application data
 * directory, where each entry is a child of a single Notifications root element. A named Global
 * mutex, opened or created once in the static constructor, makes the load–modify–save steps of
 * every reading or writing method exclusive across processes. Each method takes the mutex first
 * and releases it on its exits. Appending creates the file when it is missing, rebuilds it when
 * the root is missing, and drops the oldest children once the cap is reached. Listed I/O, XML and
 * serializer errors are caught: reads return an empty or partial list, and writes return false or
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace IAStorCommon
{
    //
    // Abstract:
    //     Handles low-level read and write operations for notifications file
    public class NotificationsProvider
    {
        /// <summary>
        /// Shared by all methods of the class; the Global\ prefix places it in the Windows
        /// session-wide namespace, so processes in different sessions contend for the same lock.
        /// </summary>
        private static readonly Mutex NotificationsMutex;
        private const string MutexName = @"Global\INTEL-F708539B-477A-43E3-A1CB-268127F9105B";
        public static readonly string FileName;
        private const string NotificationsNodeName = "Notifications";
        /// <summary>
        /// Cap on child nodes under the root; after an append, the first children are removed until
        /// fewer than this many remain.
        /// </summary>
        private const int MaxNumberOfEvents = 1000;

        static NotificationsProvider()
        {
            FileName = "Notifications.xml";

            // Reuses a mutex another process already created, and otherwise creates one that the
            // creating thread does not own.
            if (!Mutex.TryOpenExisting(MutexName, out NotificationsMutex))
            {
                NotificationsMutex = new Mutex(false, MutexName);
            }
        }

        //
        // Abstract:
        //     This method creates document in user application data directory.
        private static void CreateNotificationsFile()
        {
            // Writes only the declaration and an open root element; Close ends the open element,
            // which leaves an empty Notifications root. Any failure is swallowed, so the caller
            // checks File.Exists afterwards. The caller holds the mutex.
            try
            {
                XmlTextWriter xmlTextWriter = new XmlTextWriter(GetFilePath(), Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                xmlTextWriter.WriteStartElement(NotificationsNodeName);
                xmlTextWriter.Close();
            }
            catch
            {
            }
        }

        //
        // Abstract:
        //     Creates storage event object from xml file document.
        //
        // Returns:
        //     Returns collection of each storage event from xml file.
        public static List<StorageEvent> DeserializeStorageEvents()
        {
            // The mutex is held from the existence check through the load, so another holder
            // cannot replace the file in between.
            NotificationsMutex.WaitOne();
            List<StorageEvent> list = new List<StorageEvent>();
            string filePath = GetFilePath();

            // A missing file is a normal case and yields an empty list.
            if (!File.Exists(filePath))
            {
                NotificationsMutex.ReleaseMutex();
                return list;
            }

            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.Load(filePath);
            }
            catch (Exception ex) when (ex is XmlException || ex is ArgumentException || ex is PathTooLongException || ex is DirectoryNotFoundException || ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is SecurityException)
            {
                NotificationsMutex.ReleaseMutex();
                return list;
            }

            // A file that parses but has no Notifications element also yields an empty list.
            XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName(NotificationsNodeName);

            if (elementsByTagName.Count == 0)
            {
                NotificationsMutex.ReleaseMutex();
                return list;
            }

            XmlNode node = elementsByTagName[0];
            XmlSerializer storageEventsSerializer = new XmlSerializer(typeof(StorageEvent));

            try
            {
                // Each direct child of the first Notifications element is deserialized as a
                // StorageEvent. XmlSerializer reports a child that does not match as an
                // InvalidOperationException, which ends the read and returns the list.
                var notificationNodes = node.ChildNodes.Cast<XmlNode>().Where(notificationNode => notificationNode != null);
                list.AddRange(notificationNodes.Select(notificationNode => storageEventsSerializer.Deserialize(new XmlNodeReader(notificationNode)) as StorageEvent));
            }
            catch (InvalidOperationException)
            {
                NotificationsMutex.ReleaseMutex();
                return list;
            }

            NotificationsMutex.ReleaseMutex();
            return list;
        }

        //
        // Abstract:
        //     Builds full filepath string.
        //
        // Returns:
        //     Returns the user application data directory suffixed by filename.
        public static string GetFilePath()
        {
            // Takes no lock, and is called both inside and outside the mutex.
            return Path.Combine(Components.PathProvider.GetUserApplicationDataDirectory(), FileName);
        }

        //
        // Abstract:
        //     Removes storage event from Notifications.xml file.
        public static void RemoveNotificationFromXmlFile(StorageEvent @event, bool removeAll = false)
        {
            NotificationsMutex.WaitOne();
            XmlDocument xmlDocument = new XmlDocument();
            string filePath = GetFilePath();
            string key = string.Empty;

            if (@event != null)
            {
                // The key is compared with each element's InnerText, which concatenates all of its
                // text without separators, so the pieces must appear in the same order and format
                // that serialization writes them. For example, the time uses the Local
                // serialization mode of XmlConvert.
                string joinedData = @event.Data.Aggregate(string.Empty, (string current, string data) => current + data);
                key = $"{@event.Severity.GetHashCode()}{@event.Type.GetHashCode()}{XmlConvert.ToString(@event.TimeOccurred, XmlDateTimeSerializationMode.Local)}{@event.Id}{joinedData}";
            }

            try
            {
                // Load and Save failures of the listed kinds are ignored, and the finally block
                // releases the mutex.
                xmlDocument.Load(filePath);
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/Notifications/StorageEvent");

                if (xmlNodeList == null)
                {
                    NotificationsMutex.ReleaseMutex();
                    return;
                }

                if (removeAll)
                {
                    // Clears the parent of the first StorageEvent, which is the Notifications
                    // root, so every entry goes; with no entries, nothing changes.
                    xmlNodeList[0]?.ParentNode?.RemoveAll();
                }
                else
                {
                    // Only the first element whose text equals the key is removed; the break
                    // leaves later duplicates in place.
                    for (int i = 0; i < xmlNodeList.Count; i++)
                    {
                        if ((xmlNodeList[i] == null) || (xmlNodeList[i]?.InnerText != key))
                        {
                            continue;
                        }

                        _ = xmlNodeList[i]?.ParentNode?.RemoveChild(xmlNodeList[i]);
                        break;
                    }
                }

                // Saves in both branches, even when nothing matched.
                xmlDocument.Save(filePath);
            }
            catch (Exception ex) when (ex is XmlException || ex is ArgumentException || ex is PathTooLongException || ex is DirectoryNotFoundException || ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is SecurityException)
            {
            }
            finally
            {
                NotificationsMutex.ReleaseMutex();
            }
        }

        //
        // Abstract:
        //     Serializes storage event object to xml file.
        //
        // Returns:
        //     Returns true if serialization succeeds.
        public static bool SerializeStorageEvent(StorageEvent @event)
        {
            // An empty event counts as success without taking the mutex or touching the file.
            if (@event.IsEmpty)
            {
                return true;
            }

            NotificationsMutex.WaitOne();
            string filePath = GetFilePath();

            // A second existence check follows because CreateNotificationsFile swallows its own
            // errors.
            if (!File.Exists(filePath))
            {
                CreateNotificationsFile();
            }

            // If file still doesn't exist something is really wrong
            if (!File.Exists(filePath))
            {
                NotificationsMutex.ReleaseMutex();
                return false;
            }

            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.Load(filePath);
            }
            catch (Exception ex) when (ex is XmlException || ex is ArgumentException || ex is PathTooLongException || ex is DirectoryNotFoundException || ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is SecurityException)
            {
                NotificationsMutex.ReleaseMutex();
                return false;
            }

            XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName(NotificationsNodeName);

            // The file parsed but has no root: it is deleted and recreated empty, and the mutex is
            // released before the recursive call takes it again.
            if (elementsByTagName.Count == 0)
            {
                try
                {
                    File.Delete(filePath);
                    CreateNotificationsFile();
                }
                catch
                {
                    NotificationsMutex.ReleaseMutex();
                    return false;
                }

                NotificationsMutex.ReleaseMutex();
                return SerializeStorageEvent(@event); // retry
            }

            XmlNode xmlNode = elementsByTagName[0];
            XPathNavigator xPathNavigator = xmlNode.CreateNavigator();
            // A single empty namespace pair stops the serializer from adding xsi and xsd
            // declarations to each stored event.
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });

            try
            {
                // The writer appends to the end of the root, so FirstChild is always the oldest
                // stored entry and is the one trimmed.
                using (XmlWriter xmlWriter = xPathNavigator.AppendChild())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(@event.GetType());
                    xmlWriter.WriteWhitespace(string.Empty); // If root element hasn't any subject to serialization - don't create empty tag
                    xmlSerializer.Serialize(xmlWriter, @event, namespaces);
                    int count = xmlNode.ChildNodes.Count;

                    if (count >= MaxNumberOfEvents)
                    {
                        do
                        {
                            xmlNode.RemoveChild(xmlNode.FirstChild);
                        } while (xmlNode.ChildNodes.Count >= MaxNumberOfEvents);
                    }

                    // The writer is closed before Save so the appended content is part of the
                    // saved document.
                    xmlWriter.Close();
                    xmlDocument.Save(filePath);
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                NotificationsMutex.ReleaseMutex();
                return false;
            }

            NotificationsMutex.ReleaseMutex();
            return true;
        }
    }
}
