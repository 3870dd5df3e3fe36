// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;

namespace ESBasic.Helpers
{
    public static class FileHelper
    {
        public static string GetFilePathSeparatorChar()
        {
            return Path.DirectorySeparatorChar.ToString();
        }

        public static string GetFileNameNoPath(string filePath)
        {
            return Path.GetFileName(filePath.Replace('\\', '/').TrimEnd('/'));
        }

        /// <summary>The folder of the file, with its separator at the end.</summary>
        public static string GetFileDirectory(string filePath)
        {
            string normalized = filePath.Replace('\\', '/');
            int index = normalized.LastIndexOf('/');
            return index < 0 ? string.Empty : filePath.Substring(0, index + 1);
        }

        /// <summary>The extension without its dot, or an empty string.</summary>
        public static string GetExtendName(string filePath)
        {
            string extension = Path.GetExtension(GetFileNameNoPath(filePath));
            return string.IsNullOrEmpty(extension) ? string.Empty : extension.Substring(1);
        }

        /// <summary>Creates the folder the file goes in, if it is missing.</summary>
        public static void EnsureDirectoryExist(string filePath)
        {
            string dirPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }

        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public static void DeleteDirectory(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                Directory.Delete(dirPath, true);
            }
        }

        /// <summary>Writes the text as the whole content of the file, creating its folder.</summary>
        public static void GenerateFile(string filePath, string text)
        {
            EnsureDirectoryExist(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllText(filePath, text);
        }

        /// <summary>The files under the folder and its subfolders, as paths relative to it.</summary>
        public static List<string> GetOffspringFiles(string dirPath)
        {
            List<string> result = new List<string>();
            string root = Path.GetFullPath(dirPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                result.Add(file.Substring(root.Length));
            }
            return result;
        }

        public static ulong GetDirectorySize(string dirPath)
        {
            ulong size = 0;
            foreach (string file in Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories))
            {
                size += (ulong)new FileInfo(file).Length;
            }
            return size;
        }
    }

    public static class WebServiceHelper
    {
        /// <summary>Calls a web service method; no outside service is reached from here, so every call fails.</summary>
        public static object InvokeWebService(string url, string methodName, object[] args)
        {
            throw new InvalidOperationException("No web service is reachable from this machine.");
        }
    }

    public static class StringHelper
    {
        /// <summary>The items' texts joined by the separator, e.g. "*.png;*.jpg".</summary>
        public static string ContactString<T>(string separator, IEnumerable<T> items)
        {
            return string.Join(separator, items);
        }
    }

    public static class PublicHelper
    {
        /// <summary>A byte count for people: 512B, 1.5K, 2.25M, 1G...</summary>
        public static string GetSizeString(ulong size)
        {
            string[] units = { "B", "K", "M", "G", "T" };
            double value = size;
            int unit = 0;
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture) + units[unit];
        }
    }

    public static class TypeHelper
    {
        /// <summary>The type's name without its namespace, with its generic arguments.</summary>
        public static string GetClassSimpleName(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            string name = type.Name.Substring(0, type.Name.IndexOf('`'));
            List<string> args = new List<string>();
            foreach (Type arg in type.GetGenericArguments())
            {
                args.Add(GetClassSimpleName(arg));
            }
            return name + "<" + string.Join(",", args) + ">";
        }
    }

    public static class SerializeHelper
    {
        public static byte[] SerializeObject(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static object DeserializeBytes(byte[] buffer, int offset, int count)
        {
            using (MemoryStream stream = new MemoryStream(buffer, offset, count))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public static void SaveToFile(object obj, string filePath)
        {
            File.WriteAllBytes(filePath, SerializeObject(obj));
        }

        public static object ReadFromFile(string filePath)
        {
            byte[] buffer = File.ReadAllBytes(filePath);
            return DeserializeBytes(buffer, 0, buffer.Length);
        }
    }

    /// <summary>
    /// XML of an object's public fields, one element each under an element named after the type; a
    /// null field is left out. Reading back needs no parameterless constructor: the fields are set
    /// on an uninitialized instance. Fields are simple values (strings, numbers, bools).
    /// </summary>
    public static class ObjectHelper
    {
        public static string XmlSerialize(object obj)
        {
            XElement root = new XElement(obj.GetType().Name);
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(obj);
                if (value != null)
                {
                    root.Add(new XElement(field.Name, Convert.ToString(value, CultureInfo.InvariantCulture)));
                }
            }
            return root.ToString();
        }

        public static T XmlDeserialize<T>(string xml)
        {
            T obj = (T)FormatterServices.GetUninitializedObject(typeof(T));
            foreach (XElement element in XElement.Parse(xml).Elements())
            {
                FieldInfo field = typeof(T).GetField(element.Name.LocalName, BindingFlags.Public | BindingFlags.Instance);
                field.SetValue(obj, Convert.ChangeType(element.Value, field.FieldType, CultureInfo.InvariantCulture));
            }
            return obj;
        }
    }

    public static class ReflectionHelper
    {
        public static void SetProperty(object obj, string propertyName, object value)
        {
            PropertyInfo property = obj.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            property.SetValue(obj, value, null);
        }

        /// <summary>Copies every readable and writable public property of the source onto the target.</summary>
        public static void CopyProperty(object source, object target)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                PropertyInfo targetProperty = target.GetType().GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                if (property.CanRead && targetProperty != null && targetProperty.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    targetProperty.SetValue(target, property.GetValue(source, null), null);
                }
            }
        }

        /// <summary>The public instance properties that can be read and written and that the predicate keeps.</summary>
        public static IList<PropertyInfo> GetSettablePropertyInfos(Type type, Predicate<PropertyInfo> predicate)
        {
            List<PropertyInfo> result = new List<PropertyInfo>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && (predicate == null || predicate(property)))
                {
                    result.Add(property);
                }
            }
            return result;
        }

        public static ESBasic.Emit.ForEntity.IPropertyQuicker CreateInstanceCreateAndVisitPropertyQuicker(Type type, Predicate<PropertyInfo> predicate)
        {
            return ESBasic.Emit.ForEntity.PropertyQuickerFactory.CreatePropertyQuicker(type);
        }
    }

    public static class ImageHelper
    {
        /// <summary>The bitmap's pixels as rows of B,G,R bytes, without row padding.</summary>
        public static byte[] GetRGB24CoreData(Bitmap bitmap)
        {
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                int rowLength = bitmap.Width * 3;
                byte[] result = new byte[rowLength * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, result, y * rowLength, rowLength);
                }
                return result;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}

namespace ESBasic.Geometry
{
    public static class GeometryHelper
    {
        /// <summary>The rectangle with the two points as opposite corners.</summary>
        public static Rectangle CreateRectangle(Point p1, Point p2)
        {
            return new Rectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
        }

        /// <summary>The square from the first point toward the second, as wide as the shorter side.</summary>
        public static Rectangle CreateSquare(Point origin, Point p2)
        {
            int side = Math.Min(Math.Abs(p2.X - origin.X), Math.Abs(p2.Y - origin.Y));
            int x = p2.X >= origin.X ? origin.X : origin.X - side;
            int y = p2.Y >= origin.Y ? origin.Y : origin.Y - side;
            return new Rectangle(x, y, side, side);
        }

        public static Rectangle ComputeBounds(Point[] points)
        {
            if (points == null || points.Length == 0)
            {
                return Rectangle.Empty;
            }
            int minX = points[0].X, minY = points[0].Y, maxX = minX, maxY = minY;
            foreach (Point p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        public static float ComputeLineLength(Point p1, Point p2)
        {
            return (float)Math.Sqrt((double)(p1.X - p2.X) * (p1.X - p2.X) + (double)(p1.Y - p2.Y) * (p1.Y - p2.Y));
        }

        public static Point MultiplePoint(Point p, float scale)
        {
            return new Point((int)Math.Round(p.X * scale), (int)Math.Round(p.Y * scale));
        }

        public static Rectangle MultipleRectangle(Rectangle rect, float scale)
        {
            return new Rectangle((int)Math.Round(rect.X * scale), (int)Math.Round(rect.Y * scale), (int)Math.Round(rect.Width * scale), (int)Math.Round(rect.Height * scale));
        }
    }

    /// <summary>A triangle given by its three corners.</summary>
    public class Triangle
    {
        private readonly Point a;
        private readonly Point b;
        private readonly Point c;

        public Triangle(Point a, Point b, Point c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        /// <summary>The first three points are the corners.</summary>
        public Triangle(Point[] points) : this(points[0], points[1], points[2])
        {
        }

        public float Area
        {
            get { return (float)Math.Abs(Cross(a, b, c)) / 2f; }
        }

        /// <summary>True for a point inside the triangle or on its edges.</summary>
        public bool Contains(Point p)
        {
            long d1 = Cross(a, b, p), d2 = Cross(b, c, p), d3 = Cross(c, a, p);
            bool hasNegative = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPositive = d1 > 0 || d2 > 0 || d3 > 0;
            return !(hasNegative && hasPositive);
        }

        private static long Cross(Point o, Point p, Point q)
        {
            return (long)(p.X - o.X) * (q.Y - o.Y) - (long)(p.Y - o.Y) * (q.X - o.X);
        }
    }
}

namespace ESBasic.Security
{
    public static class SecurityHelper
    {
        /// <summary>The MD5 hash of the text's UTF-8 bytes, as upper-case hex.</summary>
        public static string MD5String(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}

namespace ESBasic.Serialization
{
    /// <summary>Marks a property that the compact serializers leave out.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotSerializedCompactlyAttribute : Attribute
    {
    }
}

namespace ESBasic
{
    /// <summary>The texts of messages, by key.</summary>
    public class Language
    {
        private static readonly Language current = new Language();

        public static Language Current
        {
            get { return current; }
        }

        /// <summary>The message under the key, followed by its values.</summary>
        public string GetMessage(string key, params string[] values)
        {
            return values.Length == 0 ? key : key + ": " + string.Join(", ", values);
        }
    }
}
