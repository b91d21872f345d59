/*
 * Builds paths under Unity's Application.dataPath and persistentDataPath, and reads, writes and
 * deletes files there through System.IO. Every method is static, so callers use the abstract class
 * without an instance.
 */
using UnityEngine;
using System.IO;

public abstract class AppFilesManager
{
	public const string k_dataFolderName = "network";
	public const string k_imagesFolderName = "images";

	protected AppFilesManager()
	{
		
	}
	
	public static string BundleAssetsPath()
	{
		return Application.dataPath;
	}

	public static string RootPath()
	{
		return Application.persistentDataPath;
	}
	
	public static string DataPath()
	{
		return RootPath() + "/";
	}

	public static string DataPathForFile(string fileName)
	{
		return DataPath() + "/" + fileName;
	}

	public static string ImagesDataPath()
	{
		return RootPath() + "/" + k_imagesFolderName;
	}

	public static void WriteTextIntoFileWithProtection(string text, string filePath)
	{
		File.WriteAllText(filePath, text);
	}

	public static string ReadTextFromFileWithProtection(string filePath)
	{
		if (File.Exists(filePath))
		{
			return File.ReadAllText(filePath);
		}

		// A missing file yields null rather than an exception, so callers must check for null.
		return null;
	}

	/// <summary>
	/// Deletes the file or the folder, with all it holds, at this path.
	/// </summary>
	public static void DeleteFolder(string filePath)
	{
		// A file at the path is checked before a folder; if neither exists, nothing happens.
		if(File.Exists(filePath)){
			File.Delete(filePath);
		}
		else if(Directory.Exists(filePath)){
			Directory.Delete(filePath, true);
		}
	}
}
