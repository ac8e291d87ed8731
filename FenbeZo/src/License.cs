/*
 * Reads license files stored as XML-serialized ProductLicense objects and reports which of their
 * features carry a valid key. The result goes into an SLicFeatures struct, and an int code is
 * returned. DecodeLicense first calls CheckVersion, which deserializes the file once to read
 * licenseVersion. It then calls Load, which deserializes the file again, and rejects expired
 * licenses. Each feature's key is then checked by Schlep, which rebuilds an MD5 hex string from
 * license fields. ProductLicense_v00_00 offers the same decoding for an older layout, with a
 * different key formula and no version check.
 */
using System;
using System.Xml.Serialization;

namespace FenbeZo
{
	/// <summary>
	/// Only member names, not numbers, go into the key hash, so renaming a member changes every key
	/// computed for it.
	/// </summary>
	public enum FeatureCode
	{
		Coresident_Application,
		DLL_API,
		OS_Service,
		WEB_Service,
		Analyse,
		Query,
		IncludePolicy,
		KeywordIndexing,
		RegularExpressions,
		BaseLinguistics,
		EquivalenceSignatures,
		Audio,
		Generic,
		Graphic,
		Image,
		Plain_Text,
		Rich_Text,
		Video,
		Unassigned
	};

	/// <summary>
	/// CheckVersion walks the members from v00_00 up to InvalidVersion and matches their names
	/// against a "vMM_mm" string. New versions must be named that way and placed before
	/// InvalidVersion.
	/// </summary>
	enum ProductLicenseVersion {
		InvalidFile,
		v00_00,
		v00_01,
		InvalidVersion
	}

	public enum Purpose
	{
		companyLicense,
		evaluationLicense,
		commercialLicense
	};

	[Serializable]
	public class ProductLicense
	{
		//schlepJobDone-use-GUID
		//Returns true if the computed string matches the one in the license
		bool Schlep(Feature f)
		{
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			// Fields are joined with no separator. expires.ToString() follows the current culture,
			// so a key only matches where the date formats the same as when it was made.
			string s = f.feature.ToString() + GUID + productName + productVersion + purpose.ToString() + expires.ToString();
			byte[] hash = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(encoding.GetBytes(s));
			s = "";
			// Each byte is written as lowercase hex without zero padding, so 0x0A becomes "a" and
			// 0xFF becomes "ff". Stored keys must use the same form to compare equal.
			for (int i = 0; i < hash.Length; i++)
				s += string.Format("{0:x}", hash[i]);
			return (s == f.key);
		}

		// load the provided license FILE 
		public static ProductLicense Load(string file)
		{
			if (!System.IO.File.Exists(file)) return null;

			XmlSerializer serializer = new XmlSerializer(typeof(ProductLicense));
			System.IO.StreamReader reader = new System.IO.StreamReader(file);
			ProductLicense s = (ProductLicense)serializer.Deserialize(reader);
			reader.Close();

			// Replaces whatever file name the XML held with the path passed in.
			s.licenseFileName = file;
			return s;

		}

		public static bool isLicenseFile(string file)
		{
			try
			{
				if (!System.IO.File.Exists(file)) return false;
				XmlSerializer serializer = new XmlSerializer(typeof(ProductLicense));
				System.IO.StreamReader reader = new System.IO.StreamReader(file);
				ProductLicense s = (ProductLicense)serializer.Deserialize(reader);
				reader.Close();
				// True only when the name stored inside the file equals the file's own name
				// without its directory. Any read or parse error returns false.
				return (System.IO.Path.GetFileName(file) == s.licenseFileName);
			}
			catch { }
			return false;
		}

		static ProductLicenseVersion CheckVersion(string file)
		{
			if (!System.IO.File.Exists(file)) return ProductLicenseVersion.InvalidFile;

			XmlSerializer serializer = new XmlSerializer(typeof(ProductLicense));
			System.IO.StreamReader reader = new System.IO.StreamReader(file);
			ProductLicense s = (ProductLicense)serializer.Deserialize(reader);
			reader.Close();

			Version version = new Version(s.licenseVersion);
			// For licenseVersion "0.1", Major 0 and Minor 1 give "v00_01", which matches
			// ProductLicenseVersion.v00_01. A string that Version cannot parse throws on the line
			// above.
			string licenseversion = "v" + version.Major.ToString("d2") + "_" + version.Minor.ToString("d2"); ;
			for (ProductLicenseVersion v = ProductLicenseVersion.v00_00; v < ProductLicenseVersion.InvalidVersion; ++v)
				if (licenseversion == v.ToString()) return v;
			return ProductLicenseVersion.InvalidVersion;
		}

		public static int DecodeLicense(string file, out SLicFeatures features)
		{
			features = default(SLicFeatures);
			features.bValidLicense = false;
			features.ostrMsg = "License is not valid";
			// Only v00_00 passes. A missing file gives InvalidFile, so the method returns 2 here
			// before Load's null check is reached. Exceptions from CheckVersion are not caught.
			if (CheckVersion(file) != ProductLicenseVersion.v00_00)
			{
				features.ostrMsg = "Bad license file version";
				return 2;
			}
            
			ProductLicense s;
			try
			{
				s = Load(file);
			}
			catch
			{
				features.ostrMsg = "Error processing license file";
				return 2;
			}

			if (s == null)
			{
				features.ostrMsg = "License file not found or failed to open";
				return 0;
			}

			// Expiry is checked against local time before any feature key.
			if (DateTime.Now > s.expires)
			{
				features.ostrMsg = "License has expired";
				return 0;
			}

			// Slot i follows the position in Features, not the FeatureCode value, and Features
			// must hold at least featureCount entries. Return 1 only means the file was checked;
			// bValidLicense is true if any one key matched.
			features.oarryiFeatures = new int[(int)s.featureCount];
			for (int i = 0; i < s.featureCount; ++i)
			{
				if (s.Schlep(s.Features[i]))
				{
					features.bValidLicense = true;
					features.oarryiFeatures[i] = 1;
					features.ostrMsg = "License is Valid";
				}
			}

			return 1;
		}
        
		//our virtual Manufacturer, licensee, and product
		public string licenseVersion;
		//the string Brarobex ES will look for in its executable dir
		public string licenseFileName;
		public string licenseeName;
		public string GUID;
		public string productName;
		public string productVersion;
		/// <summary>
		/// Sets the result array length and the loop bound; the int cast truncates toward zero.
		/// </summary>
		public decimal featureCount;
		public Feature[] Features;
		public Purpose purpose;
		public DateTime issued;
		/// <summary>
		/// Used both for the expiry check and, as text, in every feature key.
		/// </summary>
		public DateTime expires;
	}

	/// <summary>
	/// On early returns oarryiFeatures stays null, and ostrMsg holds the last status set.
	/// </summary>
	[Serializable]
	public struct SLicFeatures
	{
		public bool bValidLicense;
		public string ostrMsg;
		public int[] oarryiFeatures;
	} 

	public class Feature
	{
		public FeatureCode feature;
		public string key;

		public Feature()
		{
		}

		public Feature(FeatureCode f, string k)
		{
			feature = f;
			key = k;
		}

	}

	public class Feature_v00_00
	{
		public FeatureCode feature;
		public string version; // obsolete in 0.1
		public Purpose purpose; // obsolete in 0.1
		public string key;
        
		public Feature_v00_00()
		{
		}

		/// <summary>
		/// key is the unpadded MD5 hex of k followed by the feature, version and purpose names.
		/// </summary>
		public Feature_v00_00(FeatureCode f, Version v, Purpose p, string k)
		{
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			feature = f;
			version = v.ToString();
			purpose = p;
			key = "";
			byte[] hash = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(encoding.GetBytes(k + f.ToString() + v.ToString() + p.ToString()));
			for (int i = 0; i < hash.Length; i++)
				key += string.Format("{0:x}", hash[i]);
		}
	}

	public class ProductLicense_v00_00 
	{
		//schlepJobDone-use-GUID
		//Returns true if the computed string matches the one in the license
		bool Schlep(Feature_v00_00 f)
		{
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			// Unlike ProductLicense, this key mixes in the installed date and the feature's own
			// purpose rather than productVersion and expires.
			string s = GUID + productName + f.feature.ToString() + f.purpose.ToString() + installed;
			byte[] hash = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(encoding.GetBytes(s));
			s = "";
			for (int i = 0; i < hash.Length; i++)
				s += string.Format("{0:x}", hash[i]);
			return (s == f.key);
		}

		// load the fileProductLicense
		static ProductLicense_v00_00 Load(string file)
		{
			if (!System.IO.File.Exists(file)) return null;

			XmlSerializer serializer = new XmlSerializer(typeof(ProductLicense_v00_00));
			System.IO.StreamReader reader = new System.IO.StreamReader(file);
			ProductLicense_v00_00 s = (ProductLicense_v00_00)serializer.Deserialize(reader);
			reader.Close();
			return s;
		}

		/// <summary>
		/// Follows ProductLicense.DecodeLicense but does no version check, so a missing file
		/// reaches the null check and returns 0.
		/// </summary>
		public static int DecodeLicense(string file, out SLicFeatures features)
		{
			features = default(SLicFeatures);
			features.bValidLicense = false;
			features.ostrMsg = "License is not valid";
			
			ProductLicense_v00_00 s;
			try
			{
				s = Load(file);
			}
			catch
			{
				features.ostrMsg = "Error processing license file";
				return 2;
			}
			
			if (s == null)
			{
				features.ostrMsg = "License file not found or failed to open";
				return 0;
			}

			if (DateTime.Now > s.expires)
			{
				features.ostrMsg = "License has expired";
				return 0;
			}

			features.oarryiFeatures = new int[(int)s.featureCount];
			for (int i = 0; i < s.featureCount; ++i)
			{
				if (s.Schlep(s.Features[i]))
				{
					features.bValidLicense = true;
					features.oarryiFeatures[i] = 1;
					features.ostrMsg = "License is Valid";
				}
			}
			return 1;
		}
        
		//our virtual Manufacturer, licensee, and product
		public string licenseVersion;
		public string GUID;
		public string productName;
		public string productVersion;
		public decimal featureCount;
		public Feature_v00_00[] Features;
		public DateTime installed;
		public DateTime expires;
	}
}
