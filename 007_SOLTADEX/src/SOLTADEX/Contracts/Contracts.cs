/*
 * Plain data classes that carry group, device, courseware, command and connection fields, with no
 * checks on the values set. Coursewares is the only class with behaviour. It holds a list of
 * CoursewareItem, answers lookups by file name, and turns itself into CompactObjectSerializer
 * bytes encoded as Base64 text. Deserialize expects a string produced by Serialize.
 */
using System;
using System.Collections.Generic;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;
using ESBasic;
using CompactSerialization;

namespace SOLTADEX.Contracts
{
    public class ChatGroupContract
    {
        public string GroupID { get; set; }
        public ChatType ChatType { get; set; }
    }


    public class ChatGroupNotifyContract
    {
        public string UserID { get; set; }
        public string GroupID { get; set; }
        public ChatType ChatType { get; set; }
    }


    public class CommandOrQueryContract
    {
        public MultimediaDeviceType MultimediaDeviceType { get; set; }
        public int CommandType { get; set; }
        /// <summary>
        /// CommandType is a raw int paired with these bytes, and nothing here checks that the two
        /// agree.
        /// </summary>
        public byte[] Command { get; set; }
    }


    public class CoursewareItem
    { 
        public string FileName
        {
            get;
            set;
        }

        public DateTime UploadTime
        {
            get;
            set;
        }

        public int Size
        {
            set;
            get;
        }
    }

    public class Coursewares
    {
        /// <summary>
        /// The caller's list replaces the empty list made on the next line and is kept by
        /// reference, so later changes to either list are shared. Passing null leaves items null.
        /// </summary>
        public Coursewares(List<CoursewareItem> list)
        {
            this.items = new List<CoursewareItem>();
            this.items = list;
        }

        private IList<CoursewareItem> items;

        public IList<CoursewareItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality and returns at the first match, so "a.ppt"
        /// does not match "A.ppt". A null list counts as no match.
        /// </summary>
        public bool Contains(string fileName)
        {
            if (this.items == null)
            {
                return false;
            }

            foreach (CoursewareItem item in this.items)
            {
                if (item.FileName == fileName)
                {
                    return true;
                }
            }

            return false;
        }

        public string Serialize()
        {
            // The bytes are Base64-encoded so the object can travel as text. Every 3 bytes become
            // 4 characters.
            byte[] byteArray = CompactObjectSerializer.Instance().Serialize<Coursewares>(this);
            string base64 = Convert.ToBase64String(byteArray);
            return base64;
        }

        public static Coursewares Deserialize(string base64)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            // Offset 0 means the serializer reads from the first byte.
            byte[] byteArray = Convert.FromBase64String(base64);
            Coursewares crs = CompactObjectSerializer.Instance().Deserialize<Coursewares>(byteArray, 0);

            return crs;
        }
    }


    public class CoursewareLoadedContract
    {
        public CoursewareLoadedContract(){}

        public string GroupID
        { 
            get;
            set;
        }

        public string CoursewareFileName
        { 
            get;
            set;
        }
    }

    public class CoursewareLoadedNotifyContract
    {
        public string GroupID
        { 
            get;
            set;
        }

        public string CoursewareFileName
        { 
            get;
            set;
        }

        /// <summary>
        /// Nothing here keeps CompletedUserCount at or below TotalUserCount. The sender sets both.
        /// </summary>
        public int TotalUserCount
        { 
            get;
            set;
        }

        public int CompletedUserCount
        { 
            get;
            set;
        }
    }


    public class DeviceTypeContract
    {
        public MultimediaDeviceType MultimediaDeviceType { get; set; }
    }

    public class ConnectResponseContract
    {
        /// <summary>
        /// Public field backing Tag, so it can be read or written directly or through the property.
        /// </summary>
        public string tag;   
        public ConnectResult Result { get; set; }
        public System.Drawing.Size VideoSize { get; set; }
        public bool AllowControl { get; set; }
        public bool Output { get; set; }
        public MachineType MachineType { get; set; }
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }
    }


   
    public class NotifyContract
    {
        public MultimediaDeviceType MultimediaDeviceType { get; set; }
        public int NotifyType { get; set; }
        public byte[] Content { get; set; }
    }


    public class SOLTADEXConfigurationContract : SOLTADEXConfiguration
    {
        public SOLTADEXConfigurationContract()
        { 
        }
    }



    public class SoltadexPlatformInfoTypes
    {
        /// <summary>
        /// Being const, this 0 is copied into calling code when that code is compiled.
        /// </summary>
        public const int SessionBuilt = 0;
    }
}
