using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets escena's scene, built anew against one stubs/servidor started in-process on a
/// free port; what the program prints is kept in log.
/// </summary>
public abstract class Escenario
{
	protected static readonly Servidor servidor = Iniciar();
	protected readonly Escena escena;
	readonly StringWriter salida = new StringWriter();

	protected Escenario()
	{
		Console.SetOut(TextWriter.Synchronized(salida));
		escena = Escena.Construir(servidor.baseUrl);
		escena.Correr(0);
	}

	static Servidor Iniciar()
	{
		ThreadPool.SetMinThreads(16, 16);
		var libre = new TcpListener(IPAddress.Loopback, 0);
		libre.Start();
		int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
		libre.Stop();
		var s = new Servidor(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos"), puerto);
		s.Iniciar();
		return s;
	}

	protected string log { get { return salida.ToString(); } }

	/// <summary>Runs frames until the condition holds, failing after the time given.</summary>
	protected void Hasta(Func<bool> condicion, float segundos = 10)
	{
		float limite = Time.time + segundos;
		while (!condicion() && Time.time < limite)
			escena.Correr(0);
		Assert.True(condicion(), "not reached in " + segundos + " s");
	}

	/// <summary>Reads what the server keeps, under the lock it works under.</summary>
	protected T Servidor<T>(Func<Servidor, T> leer)
	{
		lock (servidor)
			return leer(servidor);
	}

	protected void Teclear(params string[] lineas)
	{
		foreach (string linea in lineas)
			escena.Ejecutar(linea);
	}

	protected T En<T>(string objeto)
	{
		return escena.Buscar(objeto).GetComponent<T>();
	}

	protected T[] Filas<T>(string contenedor) where T : Component
	{
		return Array.FindAll(escena.Buscar(contenedor).GetComponentsInChildren<T>(false), c => c.gameObject.name.EndsWith("(Clone)"));
	}
}
