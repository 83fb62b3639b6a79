/*
 * Holds a flag and a list of per-channel calculation settings, and stores the whole object as XML.
 * GetChannelSettings turns each description into a ChannelSetting entity. ToFile and FromFile
 * serialize with XmlSerializer, either to a given path or to the path DeviceTaskManager derives
 * for a task methodic. FromFile turns any read or parse failure into null.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DataAccess.Entities;
using MethodicDescriptionLib;

namespace DeviceHighDriverLib.Helpers
{
    public class CalculationParameters
    {
        public bool UseUserCalculationParameters { get; set; }

        public List<ChannelSettingsDescription> ChannelSettingsDescriptionList { get; set; }

        /// <summary>
        /// Builds one ChannelSetting per description, in list order, copying Id, ChannelName and
        /// CalculationSettings; foreach throws if ChannelSettingsDescriptionList is null.
        /// </summary>
        public List<ChannelSetting> GetChannelSettings()
        {
            var channelSettingList = new List<ChannelSetting>();
            foreach (var channelSettingsDescription in ChannelSettingsDescriptionList)
            {
                channelSettingList.Add(new ChannelSetting
                                           {
                                               Id = channelSettingsDescription.Id,
                                               ChannelName = channelSettingsDescription.ChannelName,
                                               CalculationSettings = channelSettingsDescription.CalculationSettings
                                           });
            }
            return channelSettingList;
        }
        
        public void ToFile(DeviceTaskMethodic taskMethodic)
        {
           ToFile(DeviceTaskManager.GetUserProcSettingsFilePath(taskMethodic));
        }

        public void ToFile(string fileName)
        {
            // FileMode.Create overwrites an existing file, so earlier settings at this path are
            // replaced, not appended.
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                var xmlSerializer = new XmlSerializer(typeof(CalculationParameters));
                xmlSerializer.Serialize(stream, this);
            }
        }

        public static CalculationParameters FromFile(DeviceTaskMethodic taskMethodic)
        {
            return FromFile(DeviceTaskManager.GetUserProcSettingsFilePath(taskMethodic));
        }

        public static CalculationParameters FromFile(string fileName)
        {
            // Callers must check for null: a missing or locked file and malformed XML all reach
            // the catch and return null instead of throwing.
            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open))
                {
                    var xmlSerializer = new XmlSerializer(typeof(CalculationParameters));
                    return (CalculationParameters)xmlSerializer.Deserialize(stream);
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
