/*
 * Holds a list of courseware items and converts it to and from a text form: Json.NET writes it as
 * JSON, the JSON is encoded as UTF-8 bytes, and the bytes are written as Base64.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace SOLTADEX.Contracts
{
    public class Coursewares
    {
        IList<CoursewareItem> items;
        public Coursewares() { this.items = new List<CoursewareItem>(); }
        public Coursewares(List<CoursewareItem> list) { this.items = list; }
        public IList<CoursewareItem> Items { get { return this.items; } set { this.items = value; } }

        /// <summary>
        /// Matches only by exact, case-sensitive name equality and skips null entries; a null list
        /// gives false.
        /// </summary>
        public bool Contains(string fileName)
        {
            if (this.items == null)
            {
                return false;
            }
            foreach (CoursewareItem item in this.items)
            {
                if (item != null && item.FileName == fileName)
                {
                    return true;
                }
            }
            return false;
        }

        public string Serialize()
        {
            string json = JsonConvert.SerializeObject(this);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Reverses Serialize: Base64 to bytes, UTF-8 to JSON, JSON to object; input that is not
        /// valid Base64 throws FormatException.
        /// </summary>
        public static Coursewares Deserialize(string base64)
        {
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            return JsonConvert.DeserializeObject<Coursewares>(json);
        }
    }
}
