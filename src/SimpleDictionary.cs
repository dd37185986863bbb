/*
 * Stores string values under a section and key pair in three parallel arrays, where the same index
 * in keys, values and sections forms one entry. Set and Remove change all three arrays at one
 * index, so they stay the same length. Get, Set and Remove find entries by linear scan, and Save
 * writes them grouped by section.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

[System.Serializable]
public class SimpleDictionary: ScriptableObject
{
	public UnityScript.Lang.Array keys;
	public UnityScript.Lang.Array values;
	public UnityScript.Lang.Array sections;

	public SimpleDictionary()
	{
		keys = new UnityScript.Lang.Array();
		values = new UnityScript.Lang.Array();
		sections = new UnityScript.Lang.Array();
	}

	public virtual string Get(string section, string key)
	{
		for (var i = 0;i < keys.length;i++)
		{
			// A match needs both key and section; Set stores keys trimmed, so a lookup key with
			// surrounding spaces finds nothing.
			if (object.Equals(keys[i], key) && object.Equals(sections[i], section))
			{
				return ((string) values[i]);
			}
		}
		
		return string.Empty;
	}

	public virtual void Set(string section, string key, string val)
	{
		key = key.Trim();
		for (var i = 0;i < keys.length;i++)
		{
			if (object.Equals(keys[i], key) && object.Equals(sections[i], section))
			{
				values[i] = val;
				return;
			}
		}
		
		// With no match, push to all three arrays so the new entry shares one index.
		keys.push(key);
		values.push(val);
		sections.push(section);
	}

	public virtual void Remove(string section, string key)
	{
		for (var i = 0;i < keys.length;i++)
		{
			if (keys[i].ToString() == key && object.Equals(sections[i], section))
			{
				keys.RemoveAt(i);
				values.RemoveAt(i);
				sections.RemoveAt(i);
				return;
			}
		}
		
		Boo.Lang.Builtins.print("SimpleDictionary.Remove failed, key not found: " + key);
	}

	public virtual void Save(string fileName)
	{
		using var sw = new StreamWriter(fileName);
		var writtenSections = new ArrayList();
		for (var i = 0;i < keys.length;i++)
		{
			var section = ((string) sections[i]);
			if (writtenSections.Contains(section))
			{
				continue;
			}

			// Sections appear in order of first use: entries in sections A, B, A give header A
			// with both A entries, then header B.
			writtenSections.Add(section);
			sw.WriteLine(section);
				
			// Scanning from i is enough, since any earlier entry of this section would already
			// have written it.
			for (var n = i;n < keys.length;n++)
			{
				if (object.Equals(sections[n], section))
				{
					sw.WriteLine(keys[n] + "=" + values[n]);
				}
			}
		}
		sw.Close();
	}
	
	public virtual int Count()
	{
		return keys.length;
	}
}
