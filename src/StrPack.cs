/*
 * Looks up localized strings in the "strpack" CSV text asset, whose header row names the keys and
 * whose first column names the language. get works out the device language with systemLang,
 * reloads the table through load and getRow, then indexes it. An unknown key throws
 * KeyNotFoundException.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

public class StrPack {
	static Dictionary<string, string> table;
	static string nowLang;
	public static int debugindx;
	/// <summary>
	/// Cycles debugindx through 0 to 11.
	/// </summary>
	public static void nextDebug() {
		debugindx ++;
		debugindx %= 12;
	}
	public static string systemLang() {
		string[] t= {
			SystemLanguage.ChineseTraditional.ToString(),
			SystemLanguage.ChineseSimplified.ToString(),
			SystemLanguage.Japanese.ToString(),
			SystemLanguage.English.ToString(),
			SystemLanguage.Indonesian.ToString(),
			SystemLanguage.Korean.ToString(),
			SystemLanguage.Vietnamese.ToString(),
			SystemLanguage.Thai.ToString(),
			SystemLanguage.Portuguese.ToString(),
			SystemLanguage.Spanish.ToString(),
			SystemLanguage.German.ToString(),
			SystemLanguage.French.ToString(),
		};
		// For generic Chinese, the locale is requested from an Android Java class: "zh_tw" means
		// Traditional and anything else Simplified.
		if (Application.systemLanguage == SystemLanguage.Chinese) {
			AndroidJavaClass cls = new AndroidJavaClass("com.example.LocaleFinder");
			string s = cls.CallStatic<string> ("get").ToLower ();
			if(s != "zh_tw") {
				return "ChineseSimplified";
			}
			return "ChineseTraditional";
		}
		return Application.systemLanguage.ToString();
	}
	
	/// <summary>
	/// Returns null only when the reader is already at the end. Quoted fields read a doubled quote
	/// as one quote, so "a""b",c gives a"b and c.
	/// </summary>
	static string[] getRow(StringReader sr) {
		List<string> ret = new List<string>();
		while (true) {
			StringBuilder str = new StringBuilder ();
			int c = sr.Read ();
			if (c == -1) {
				return null;
			}
			if (c == '"') {
				while (true) {
					c = sr.Read ();
					if (c == '"' && (c = sr.Read ()) != '"') {
						break;
					}
					str.Append ((char)c);
				}
			} else {
				for (; c != ',' && c != '\n' && c != -1; c = sr.Read()) {
					str.Append ((char)c);
				}
			}
			ret.Add (str.ToString ());
			if (c == -1 || c == '\n') {
				break;
			}
		}
		return ret.ToArray ();
	}
	/// <summary>
	/// The header is split on plain commas without quote handling. Column 0 is skipped, and pairs
	/// stop at the shorter of header and row. If several rows match, the last one wins; if none
	/// match, load retries with ChineseTraditional.
	/// </summary>
	static void load(string lang) {
		table = null;
		StringReader sr = new StringReader (Resources.Load<TextAsset> ("strpack").text);
		string[] heading = sr.ReadLine ().Split (",".ToCharArray ());
		string[] str;
		while ((str = getRow (sr)) != null) {
			if (str [0] != lang) {
				continue;
			}
			table = new Dictionary<string, string>();
			for(int i = Mathf.Min(heading.Length, str.Length)-1;i>0;i--) {
				table.Add(heading[i], str[i]);
			}
		}
		if (table == null) {
			load("ChineseTraditional");
		}
	}
	public static string get(string name) {
		load(systemLang());
		return table [name];
		
	}
}
