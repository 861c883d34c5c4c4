/*
 * Static utilities: name-based hierarchy lookups and activation toggles, screen-point raycasts,
 * Resources loading, a cached Android device ID, a reader for values in bracketed sections, and
 * thin math, random and string wrappers. The only state is one shared System.Random and the device
 * ID cached after its first lookup.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using UnityEngine;


public static class Helpers
{
	// radians-to-degrees conversion constant (float)
	public const float Rad2Deg = 57.29583f;
	
	// degrees-to-radians conversion constant (float)
	public const float Deg2Rad = 0.017453292f;
	
	private static System.Random Randomizer = new System.Random();
	/// <summary>
	/// Empty means not fetched yet; GetDeviceID fills it once and returns the cached value
	/// afterwards.
	/// </summary>
	private static string StrDeviceID = string.Empty;
	
	// find the game object in the current central game object,
	// and enable it
	public static bool EnableGameObj(GameObject gameObj, string objName)
	{
		Transform trans = gameObj.GetComponent<Transform>();
		
		if (trans) 
		{
			// Transform.Find looks only at direct children, or follows a path such as "A/B"; false
			// when nothing matches.
			Transform enableObject = trans.Find(objName);
			
			if (enableObject) 
			{
				enableObject.gameObject.SetActive(true);
				
				return true;
			}
		}
		
		return false;
	}
	
	// find the game object in the current central game object,
	// and disable it
	public static bool DisableGameObj(GameObject gameObj, string objName)
	{
		Transform trans = gameObj.GetComponent<Transform>();
		
		if (trans) 
		{
			// Same lookup as EnableGameObj, deactivating instead.
			Transform disableObject = trans.Find(objName);
			
			if (disableObject) 
			{
				disableObject.gameObject.SetActive(false);
				
				return true;
			}
		}
		
		return false;
	}
	
	// find the game object immediately until encountered the 'targetName'
	public static Transform GetTransform(Transform startTrans, string targetName)
	{
		// Depth-first, parent before children, with the start transform itself included; the first
		// match in child order wins, and null means the whole subtree had none.
		if (targetName == startTrans.name)
			return startTrans;
		
		for(int i = 0; i < startTrans.childCount; ++i)
		{
			Transform childTran = GetTransform(startTrans.GetChild(i), targetName);
			
			if (childTran != null)
				return childTran;
		}
		
		return null;
	}
	
	// find the game object in the given game object(gObj)'s child 
	public static Transform GetTransform(GameObject gObj, string targetName)
	{
		// Unlike the Transform overload, this searches only direct children or an explicit path.
		return gObj.transform.Find(targetName);
	}
	
	public static GameObject GetGameObjectInChild(GameObject goStart, string targetName)
	{
		Transform startTrans = goStart.transform;
		
		Transform childTran = GetTransform(startTrans, targetName);
		
		if (childTran != null)
			return childTran.gameObject;
		
		return null;
	}
	
	public static GameObject GetGameObjByName(string objName)
	{
		return GameObject.Find(objName);
	}
	
	public static Component GetComponentByName(string objName, Type compType)
	{
		// GameObject.Find sees only active objects; null when either the object or the component
		// is missing.
		GameObject searchedObj = GameObject.Find(objName);
		
		if (searchedObj) 
		{
			return searchedObj.GetComponent(compType);
		}
		
		return null;
	}
	
	public static string GetDeviceID()
	{
		// The first call reads Settings.Secure android_id through the Android Java bridge; later
		// calls return the cache.
		if(StrDeviceID.Length < 1)
		{
			AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject objActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
			StrDeviceID = clsSecure.CallStatic<string>("getString", objResolver, "android_id");

			// An empty ID is replaced by a fixed string, so callers get a non-empty value.
			if(StrDeviceID.Length < 1)
			{
				StrDeviceID = "nmbxcvkjhsiunrgnbvmxncbvbjhsvhjb";
			}
		}

		return StrDeviceID;
	}
	
	public static bool ScreenPointCollided(Camera camera, Vector3 pos, string collidName, LayerMask layerID)
	{
		Ray ray = camera.ScreenPointToRay(pos);
		
		// Takes every hit within 1000 units on the layers in layerID and matches by collider name,
		// not only the nearest hit.
		RaycastHit[] hits = Physics.RaycastAll(ray, 1000, layerID);
		
		foreach (RaycastHit hit in hits) 
		{
			// find the object
			if (hit.collider.name == collidName) 
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static bool ScreenPointCollided(out RaycastHit[] hits, Camera camera, Vector3 pos, LayerMask layerID)
	{
		Ray ray = camera.ScreenPointToRay(pos);
		
		hits = Physics.RaycastAll(ray, 1000, layerID);
		
		if(hits.Length > 0)
		{
			return true;
		}
		
		return false;
	}
	
	public static UnityEngine.Object LoadAsset(string fileName, Type assetType)
	{
		string resourcePath = string.Empty;
		
		// Resources.Load takes a path relative to the Resources folder on every platform.
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor: // this is platform in unity editor
		case RuntimePlatform.WindowsPlayer:
			resourcePath = fileName;
			break;
			
		case RuntimePlatform.OSXPlayer:
			resourcePath = fileName;
			break;
			
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			resourcePath = fileName;
			break;

		default:
			resourcePath = fileName;
			break;
		}
		
		
		// On every platform resourcePath equals fileName here; the result is null when no asset of
		// that type exists at the path.
		return Resources.Load(resourcePath, assetType);
	}
	
	public static void UnloadAsset(UnityEngine.Object assetObj)
	{
		if(assetObj)
		{
			Resources.UnloadAsset(assetObj);
		}
	}
	
	public static bool LoadFromFile(string filePath, out string textString, bool checkIfNotExist)
	{
		try {
			textString = string.Empty;
			
			// A found file gives true with its text. A missing file gives false, with an error
			// logged, only when checkIfNotExist is set or the path is empty; otherwise it gives
			// true with empty text. Any exception gives false.
			if(File.Exists(filePath))
			{
				StreamReader sr = new StreamReader(filePath);
				textString = sr.ReadToEnd();
				sr.Close();
				return true;
			}
			else if(checkIfNotExist || filePath == string.Empty)
			{
				Debug.LogError("(file '" + filePath +"' couldn't be found)");
				return false;
			}
			
			return true;

		} catch {
			textString = string.Empty;
			return false;
		}
	}
	
	public static string LoadValue(string stringText, string parameter, string section)
	{
		string valueString = string.Empty;
		
		// Example: for the text "[Audio]" newline "volume=5" newline and parameter volume, the
		// match is at 8, the line runs 8 chars to its newline, element is "]" newline "volume=5",
		// and the text after '=' gives "5". A missing section or key returns empty.
		int sectionSearch = stringText.IndexOf("[" + section + "]");
		
		if (sectionSearch != -1)
		{
			
			int tmpFirst, tmpSecond, pos;
			
			string secondText = stringText.Substring(sectionSearch);
			
			string pattern = string.Format(@"\b{0}\b", parameter); 
			
			Regex rx = new Regex( pattern );
			
			// A failed Match reports Index 0, and a real match can't sit at 0 because secondText
			// starts with '['; so 0 means the key is absent.
			tmpFirst = rx.Match(secondText).Index;
			
			if (tmpFirst != 0)
			{
				tmpSecond = secondText.Substring(tmpFirst).IndexOf('\n');
				
				if (tmpSecond == -1)
				{
					tmpSecond = secondText.Length - tmpFirst;
				}
				
				// A '#' later in the line cuts the value before it, so "volume=5 #loud" yields "5
				// ".
				pos = secondText.Substring(tmpFirst, tmpSecond).IndexOf('#');
				
				if (pos != -1)
				{
					tmpSecond = pos;
				}
				
				// Starting two characters early takes in a '#' placed right before the key, which
				// empties the result; "#volume=5" therefore reads as commented out.
				string element = secondText.Substring(tmpFirst - 2, tmpSecond + 2);
				
				pos = element.IndexOf("#");
				if (pos == -1)
				{
					pos = element.IndexOf("=");
					valueString = element.Substring(pos + 1);
				}
			}
		}
		
		return valueString;
	}
	
	public static bool SetMaterial(GameObject gameObj, string materialName)
	{
		// Every material slot gets the same loaded material; false when the object, its renderer
		// or the resource is missing.
		if (gameObj && gameObj.renderer) 
		{
			Material mat = (Material)Resources.Load(materialName);
			
			if (mat) 
			{
				Material[] newMats = new Material[gameObj.renderer.materials.Length];
				for (int i = 0; i < gameObj.renderer.materials.Length; i++)  
				{
					newMats[i] = mat;
				}
				gameObj.renderer.materials = newMats;
				
				return true;
			}
		}
		
		
		return false;
	}
	
	
	/// <summary>
	/// Encrypt and Decrypt both forward to XOREncryptionDecryption with the given key.
	/// </summary>
	public static string Encrypt(string textToEncrypt, string encryptKey)
	{
		return XOREncryptionDecryption.
			XOREncryptionDecryption.Encode(textToEncrypt, encryptKey);
	}
	
	public static string Decrypt(string textToDecrypt, string decryptKey)
	{
		return XOREncryptionDecryption.
			XOREncryptionDecryption.Decode(textToDecrypt, decryptKey);
	}
	
	/// <summary>
	/// Math.Atan2 takes (y, x), so this method's first argument is used as the y value.
	/// </summary>
	public static float Atan2(float x, float y)
	{
		return (float)Math.Atan2(x, y);
	}

	public static int RandomInt(int min, int max)
	{
		// max is exclusive: RandomInt(1, 100) returns 1 to 99.
		return Randomizer.Next(min, max);
	}

	public static float RandomFloat(float min, float max)
	{
		// Works in thousandths: RandomFloat(0.5f, 2f) draws 500 to 1999 and returns 0.5 to 1.999,
		// never max itself.
		int fMin = (int)(min * 1000); 
		int fMax = (int)(max * 1000);

		int tmp = Randomizer.Next(fMin, fMax);
		return tmp / 1000.0f;
	}

	public static bool StringMatched(string str1, string str2, bool ignoreCase)
	{
		return (0 == String.Compare(str1, str2, ignoreCase));
	}

	public static bool StringContains(string str, string pattern)
	{
		return (str.Contains(pattern));
	}
}
