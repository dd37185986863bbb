using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene against the server at the address given (default
/// http://127.0.0.1:8085/), runs frames and carries out each line read from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Escena escena = Escena.Construir(args.Length > 0 ? args[0] : "http://127.0.0.1:8085/");
		var lineas = new BlockingCollection<string>();
		new Thread(() =>
		{
			string linea;
			while ((linea = Console.ReadLine()) != null)
				lineas.Add(linea);
			lineas.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!lineas.IsCompleted)
		{
			escena.Correr(0);
			if (lineas.TryTake(out string linea))
			{
				Console.WriteLine("> " + linea);
				if (!escena.Ejecutar(linea))
					break;
			}
		}
		Motor.Salir();
	}
}
