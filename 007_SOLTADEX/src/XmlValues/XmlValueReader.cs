/*
 * Runs a named XML query through Loaders.XmlLoader.Query and converts the reply according to which
 * of five resource-string keys cacheKey matches. Each branch builds a Hashtable that maps
 * resource-string parameter names to positional arguments from p. It then returns the document's
 * InnerText parsed as bool or DateTime, or null for branches called only for the query's effect.
 * Any exception, and any unmatched key, yield null.
 */
using System;
using System.Collections;
using System.Xml;
using App.Localization;

namespace XmlValues
{
	internal class XmlValueReader
	{
		/// <summary>
		/// Positions in p differ per branch: the same parameter name takes p[1] in the first branch
		/// but p[0] in later ones. A p that is too short throws inside the try and returns null.
		/// </summary>
		public static object ReadXmlValue(string action, string cacheKey, params object[] p)
		{
			try
			{
				bool flag = cacheKey == ResourceStringLoader.LoadResourceString(42988);
				if (flag)
				{
					Hashtable hashtable = new Hashtable();
					hashtable.Add(ResourceStringLoader.LoadResourceString(44004), p[0]);
					hashtable.Add(ResourceStringLoader.LoadResourceString(44028), p[1]);
					hashtable.Add(ResourceStringLoader.LoadResourceString(44050), p[2]);
					hashtable.Add(ResourceStringLoader.LoadResourceString(44068), p[3]);
					hashtable.Add(ResourceStringLoader.LoadResourceString(44084), p[4]);
					hashtable.Add(ResourceStringLoader.LoadResourceString(44094), p[5]);
					hashtable.Add(ResourceStringLoader.LoadResourceString(44102), p[6]);
					XmlDocument xmlDocument = Loaders.XmlLoader.Query(action, cacheKey, hashtable);
					// bool.Parse accepts only true or false, ignoring case and surrounding
					// whitespace; any other text throws and ends as null.
					return bool.Parse(xmlDocument.InnerText);
				}
				bool flag2 = cacheKey == ResourceStringLoader.LoadResourceString(42492);
				if (flag2)
				{
					Hashtable hashtable2 = new Hashtable();
					XmlDocument xmlDocument2 = Loaders.XmlLoader.Query(action, cacheKey, hashtable2);
					// Parsed with the current culture's date rules.
					return DateTime.Parse(xmlDocument2.InnerText);
				}
				bool flag3 = cacheKey == ResourceStringLoader.LoadResourceString(42446);
				if (flag3)
				{
					Hashtable hashtable3 = new Hashtable();
					hashtable3.Add(ResourceStringLoader.LoadResourceString(44028), p[0]);
					hashtable3.Add(ResourceStringLoader.LoadResourceString(44068), p[1]);
					XmlDocument xmlDocument3 = Loaders.XmlLoader.Query(action, cacheKey, hashtable3);
					return bool.Parse(xmlDocument3.InnerText);
				}
				bool flag4 = cacheKey == ResourceStringLoader.LoadResourceString(42762);
				if (flag4)
				{
					Hashtable hashtable4 = new Hashtable();
					hashtable4.Add(ResourceStringLoader.LoadResourceString(44028), p[0]);
					hashtable4.Add(ResourceStringLoader.LoadResourceString(44068), p[1]);
					hashtable4.Add(ResourceStringLoader.LoadResourceString(44004), p[2]);
					// The result document is ignored, and callers get null, the same as on
					// failure.
					Loaders.XmlLoader.Query(action, cacheKey, hashtable4);
					return null;
				}
				bool flag5 = cacheKey == ResourceStringLoader.LoadResourceString(42956);
				if (flag5)
				{
					Hashtable hashtable5 = new Hashtable();
					hashtable5.Add(ResourceStringLoader.LoadResourceString(44028), p[0]);
					hashtable5.Add(ResourceStringLoader.LoadResourceString(44068), p[1]);
					hashtable5.Add(ResourceStringLoader.LoadResourceString(44004), p[2]);
					hashtable5.Add(ResourceStringLoader.LoadResourceString(44120), p[3]);
					hashtable5.Add(ResourceStringLoader.LoadResourceString(44140), p[4]);
					Loaders.XmlLoader.Query(action, cacheKey, hashtable5);
					return null;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		public XmlValueReader()
		{
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
