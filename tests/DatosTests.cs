/*
 * Checks that the string cipher turns text into something different and back exactly, that
 * generated keys are 24 nonzero random bytes in Base64, and how the sectioned key/value store
 * handles overwriting, trimming, missing lookups, counting, saving to a file and removal.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Jobs 21 and 22: encriptator and SimpleDictionary.
public class DatosTests
{
	[Fact]
	public void CifrarYDescifrarDevuelveElTextoExacto()
	{
		string texto = "usuario@example.com: clave 1234!";
		string cifrado = encriptator.EncryptRJ256(texto);
		Assert.NotEqual(texto, cifrado);
		Assert.Equal(texto, encriptator.DecryptRJ256(cifrado));
		// Uses a word with a non-ASCII letter to check that such characters survive the round
		// trip.
		Assert.Equal("contraseña", encriptator.DecryptRJ256(encriptator.EncryptRJ256("contraseña")));
	}

	[Fact]
	public void GenerateKeyDaVeinticuatroBytesNoNulosYDistintos()
	{
		byte[] clave = System.Convert.FromBase64String(encriptator.GenerateKey());
		Assert.Equal(24, clave.Length);
		Assert.DoesNotContain((byte)0, clave);
		Assert.NotEqual(encriptator.GenerateKey(), encriptator.GenerateKey());
	}

	[Fact]
	public void DiccionarioGuardaCadaSeccionUnaVezConSusLineas()
	{
		var d = ScriptableObject.CreateInstance<SimpleDictionary>();
		d.Set("a", "uno", "1");
		d.Set("b", "dos", "2");
		// The padded key " tres " is stored trimmed, so it is later read back as "tres".
		d.Set("a", " tres ", "3");
		d.Set("a", "uno", "11");
		Assert.Equal("11", d.Get("a", "uno"));
		Assert.Equal("3", d.Get("a", "tres"));
		Assert.Equal(string.Empty, d.Get("b", "uno"));
		// Count covers key lines, not sections: "uno" and "tres" in "a" plus "dos" in "b" make 3,
		// and the repeated "uno" still counts once.
		Assert.Equal(3, d.Count());

		string fichero = Path.GetTempFileName();
		d.Save(fichero);
		// Each section name sits alone on a line, followed by its key=value lines, in
		// first-insertion order; the overwritten "uno" keeps its first place.
		Assert.Equal(new[] { "a", "uno=11", "tres=3", "b", "dos=2" }, File.ReadAllLines(fichero));

		d.Remove("a", "uno");
		// Removing an absent key changes nothing, so the count only drops from 3 to 2.
		d.Remove("a", "nada");
		Assert.Equal(2, d.Count());
		Assert.Equal(string.Empty, d.Get("a", "uno"));
		Assert.Equal("2", d.Get("b", "dos"));
	}
}
