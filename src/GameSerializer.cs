/*
 * Saves one object as XML text under a single PlayerPrefs key and reads it back; both methods log
 * and swallow any exception, returning false or null instead.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System;

public class GameSerializer 
{
	public static bool Save<E>(E data) 
	{ 
		FileStream fs = null; 
		try 
		{
			// Uses the runtime type of data rather than E, while Load uses typeof(E).
			XmlSerializer serializer = new XmlSerializer ( data.GetType()); 
			using (StringWriter writer = new StringWriter()) {
				serializer.Serialize(writer, data); 
				string value = writer.ToString();
				PlayerPrefs.SetString("data",value);
				PlayerPrefs.Save();
			}
            return true; 
		} 
		catch (Exception e) 
		{ 
			Debug.LogException(e); 
            return false; 
		} 
		finally 
		{ 
            try { if (fs != null) fs.Close(); } catch { }
		} 
	}


    public static E Load<E>() where E : class
	{
		FileStream fs=null;
		try
		{
			// A missing key reads as an empty string and is treated as no save, returning null.
			if(PlayerPrefs.GetString("data").Length > 0)
			{
			    string value = PlayerPrefs.GetString("data");
				XmlSerializer serializer = new XmlSerializer(typeof(E));
				using(StringReader reader = new StringReader(value)) 
				using(XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { XmlResolver = null }))
				{
					// Read with external resource resolution turned off (XmlResolver null); a
					// result that is not an E comes back null through the as cast.
					E result = serializer.Deserialize(xmlReader) as E; 
					if(result == null)
					{
						Debug.Log("Erreur deserialization sauvegarde");
						return null;
					}
					return result;
				}
			}
			else
			{
				return null;
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);  
			return null;
		}
		finally
        {
            try { if (fs != null) fs.Close(); } catch { }
		}
	}

}
