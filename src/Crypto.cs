/*
 * Provides MD5 hex hashing, a device-specific key built from such hashes, and a password-driven
 * XOR scrambler. The two jumbler_v1 overloads run the same keystream over a byte array or a
 * string.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System;

public class Crypto : MonoBehaviour {
	
	public static string secretKey()
	{
		string keyHash = Md5Sum(Md5Sum(Pipesession.instance.platform) + "SALT_PLACEHOLDER" + 20690 + Md5Sum("KEY_PLACEHOLDER") ); 
		char[] keyChars = keyHash.ToCharArray();
		// The character at index 11 is overwritten, so the first half is not a plain MD5 digest.
		keyChars[11] = 'j';
		string keyPart = new string(keyChars);
		
		// The float sum is concatenated as text with the device identifier, so the second half
		// differs from device to device.
		return keyPart + " " + Md5Sum(53585f+     Mathf.Atan(934) +  SystemInfo.deviceUniqueIdentifier);
	}
	
	public static string jumbler_v1(byte[] Data, string Password)
	{
		int dataLength = Data.Length;
		int passwordLength = Password.Length;
		int[] table = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
		int state = dataLength % 100 + 64;
		
		// result is the same array as Data, so the caller's bytes are overwritten in place.
		byte[] result = Data;
		
		char[] passwordChars = Password.ToCharArray();
		
		// Mixes the password into the 16-entry table; with an empty password both loops are
		// skipped and the modulo by passwordLength is never reached.
		for (int i = 0; i < 16; i++)
		{
			for (int j = 0; j < passwordLength; j++)
			{
				table[j % 16] ^= (byte)passwordChars[j] + table[i] + table[Mathf.Abs(i + j ^ (byte)passwordChars[Mathf.Abs(j + i ^ (byte)passwordChars[j]) % passwordLength]) % 16];
			}
		}
		
		for (int i = 0; i < dataLength; i++)
		{
			// The keystream depends only on the data length and the password, never on the data
			// values. Running the method again with the same password therefore restores the
			// input.
			state = ((i ^ ~state) - (~i & table[Mathf.Abs(state % 10) % 16])) % 1000;
			if (passwordLength > 0)
			{
				int index = i % passwordLength;
				passwordChars[index] = (char)(byte)((byte)passwordChars[index] + (i & (~state ^ table[i % 16])));
				state = (state + ((byte)passwordChars[index] + (i ^ state)));
			}
			
			result[i] = (byte)(result[i] ^ state);
		}
		
		return System.Text.Encoding.Default.GetString(result);
	}
	
	public static string jumbler_v1(string Data, string Password)
	{
		int dataLength = Data.Length;
		int passwordLength = Password.Length;
		int[] table = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
		int state = dataLength % 100 + 64;
		char[] result = Data.ToCharArray();
		
		char[] passwordChars = Password.ToCharArray();
		
		for (int i = 0; i < 16; i++)
		{
			for (int j = 0; j < passwordLength; j++)
			{
				table[j % 16] ^= (byte)passwordChars[j] + table[i] + table[Mathf.Abs(i + j ^ (byte)passwordChars[Mathf.Abs(j + i ^ (byte)passwordChars[j]) % passwordLength]) % 16];
			}
		}
		
		for (int i = 0; i < dataLength; i++)
		{
			state = ((i ^ ~state) - (~i & table[Mathf.Abs(state % 10) % 16])) % 1000;
			if (passwordLength > 0)
			{
				int index = i % passwordLength;
				passwordChars[index] = (char)(byte)((byte)passwordChars[index] + (i & (~state ^ table[i % 16])));
				state = (state + ((byte)passwordChars[index] + (i ^ state)));
			}
			
			// Only the low byte of each char is kept, so characters above code 255 do not survive
			// a round trip.
			result[i] = (char)(byte)(result[i] ^ state);
		}
		
		return new string(result);
	}
	
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
		byte[] bytes = encoding.GetBytes(strToEncrypt);
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		string hashString = string.Empty;
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, e.g. 10 becomes "0a".
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft(32, '0');
	}
}
