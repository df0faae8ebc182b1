/*
 * Writes the session's settings, career and inventory to one JSON file in persistentDataPath and
 * reads them back. save stamps game id, platform, local time and version, stores an MD5 of the
 * printed document in the hash field, then optionally scrambles the text with Crypto.jumbler_v1.
 * load unscrambles it and recomputes the digest, handing each section to its owner only on a
 * match. reset deletes the file and returns to the main menu.
 */
using UnityEngine;
using System;
using System.IO;

public class SaveManager : MonoBehaviour {
	public string localSaveFileName = "localProfile.dat";
	public bool encrpyt = true;
	public string saveVersion = "1.0";

    public void save()
	{
		// Create JSON
		JSONObject j = new JSONObject();
		j.AddField("game", "com.Normemex.JunoJump");
		j.AddField("plat", Pipesession.instance.platform);
		
		JSONObject date = new JSONObject();
		DateTime now = DateTime.Now;
		date.AddField("Y", now.Year);
		date.AddField("M", now.Month);
		date.AddField("D", now.Day);
		date.AddField("h", now.Hour);
		date.AddField("m", now.Minute);
		date.AddField("s", now.Second);
		j.AddField("date", date);
		
		j.AddField("ver", saveVersion);

		//Settings
		j.AddField("set", Pipesession.instance.settings.getJSONObject());

		//Career
		j.AddField("car", Pipesession.instance.career.getJSONObject());

		//Inventory
		j.AddField("inv", Pipesession.instance.inventory.getJSONObject());

		// The hash field first holds a placeholder from hashKey. The document is printed and
		// hashed with that placeholder in place, and the digest then replaces it. load rebuilds
		// the same placeholder to check, so hashKey and field order must not change between
		// writing and reading.
		j.AddField("hash", hashKey()+" -jj- ");
		j["hash"].str = Crypto.Md5Sum(j.Print(false));

		//Save file to Disk
		string savingString = j.Print(false);
		if(encrpyt){
			// load runs this same call on the file text to get the JSON back, so the encrpyt flag
			// must match the one used to write.
			savingString = Crypto.jumbler_v1(j.Print(false), Crypto.secretKey());
		}
    	FileStream stream = File.Create(Application.persistentDataPath + "/" + localSaveFileName);
		StreamWriter writer = new StreamWriter(stream);
		writer.Write(savingString);
		writer.Flush();
		writer.Close();
		stream.Close();
    }

	public void load()
    {
        if(File.Exists(Application.persistentDataPath + "/" + localSaveFileName))
        {
			FileStream stream = File.Open(Application.persistentDataPath + "/" + localSaveFileName, FileMode.Open);
            StreamReader reader = new StreamReader(stream);
			string decryptedSave = reader.ReadToEnd();
			reader.Close();
			stream.Close();
			if(decryptedSave.Length > 0){
				if(encrpyt){
					decryptedSave = Crypto.jumbler_v1(decryptedSave, Crypto.secretKey());
				}
				JSONObject j = new JSONObject(decryptedSave, -2, false, false);
				string storedHash;
                // 32 is the length of a hex MD5 digest. A missing, short or mismatched hash loads
                // nothing, and a missing or empty file leaves session state unchanged.
                if(j.HasField("hash") && j["hash"].str.Length == 32){
					storedHash = string.Copy(j["hash"].str);
					j["hash"].str = hashKey()+" -jj- ";
					
					if(Crypto.Md5Sum(j.Print(false)) == storedHash){
						j["hash"].str = "x-x-x-x-x-x-x-x-x-x";

						//Settings
						if(j.HasField("set")){
							Pipesession.instance.settings.loadJSONObject(j["set"]);
						}

						//Career
						if(j.HasField("car")){
							Pipesession.instance.career.loadJSONObject(j["car"]);
						}

						//Inventory
						if(j.HasField("inv")){
							Pipesession.instance.inventory.loadJSONObject(j["inv"]);
						}

					}else{
						//Corrupted
						Debug.LogError("Corrupted save file!");
					}
				}else{
					//Corrupted
					Debug.LogError("Corrupted save file!");
				}
			}
        }
	}

    /// <summary>
    /// Settings are neither reset nor rewritten here.
    /// </summary>
    public void reset()
	{
		if(File.Exists(Application.persistentDataPath + "/" + localSaveFileName)){ File.Delete(Application.persistentDataPath + "/" + localSaveFileName); }

		Pipesession.instance.career.reset();
		Pipesession.instance.inventory.reset();

		Pipeline.instance.uiManager.restartToMainMenu();
    }

	/// <summary>
	/// The platform string is part of the key, so a file written under one platform fails the check
	/// under another.
	/// </summary>
	private string hashKey(){
		return "nz7Twkx4R91" + 
		-791494 +
		Crypto.Md5Sum("jD4075nz" + Pipesession.instance.platform) +
		Crypto.Md5Sum(
					Crypto.jumbler_v1(
					Crypto.Md5Sum("Juno Jump by Normemex"),
				"jmyOov0eN5F"));
	}

}
