// Stand-in for the app's remote servers, in one HttpListener process on 127.0.0.1: the news and
// leaflet feed, the image resize service, the POI middleware and the app server (a plain sign-in
// stand-in: users and tokens in memory). Its data are in datos/; the addresses in them name this
// server's own base, filled in when served. Positions, forms and retargeting records are kept and
// printed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public class Servidor
{
	HttpListener oyente = new HttpListener();
	string datos;
	public string baseUrl;
	JArray pois;
	Dictionary<string, byte[]> redimensionadas = new Dictionary<string, byte[]>();
	List<JObject> usuarios = new List<JObject>();
	Dictionary<string, string> tokens = new Dictionary<string, string>();
	public List<string> posiciones = new List<string>();
	public List<string> formularios = new List<string>();
	public List<string[]> retargeting = new List<string[]>();

	public Servidor(string datos, int puerto)
	{
		this.datos = datos;
		baseUrl = "http://127.0.0.1:" + puerto + "/";
		oyente.Prefixes.Add(baseUrl);
		pois = JArray.Parse(Leer("pois.json"));
	}

	public static void Main(string[] args)
	{
		var servidor = new Servidor(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos"), int.Parse(args[0]));
		servidor.Iniciar();
		Console.WriteLine("servidor en " + servidor.baseUrl);
		Thread.Sleep(Timeout.Infinite);
	}

	public void Iniciar()
	{
		oyente.Start();
		new Thread(() =>
		{
			while (oyente.IsListening)
			{
				try
				{
					HttpListenerContext c = oyente.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Atender(c));
				}
				catch (HttpListenerException)
				{
					return;
				}
			}
		}) { IsBackground = true }.Start();
	}

	public void Detener()
	{
		oyente.Stop();
	}

	string Leer(string fichero)
	{
		return File.ReadAllText(Path.Combine(datos, fichero)).Replace("{base}", baseUrl);
	}

	void Atender(HttpListenerContext c)
	{
		string ruta = c.Request.Url.AbsolutePath.TrimStart('/');
		string cuerpo = new StreamReader(c.Request.InputStream).ReadToEnd();
		object respuesta;
		int estado = 200;
		lock (this)
		{
			try
			{
				respuesta = Responder(ruta, c.Request, cuerpo, ref estado);
			}
			catch (Exception e)
			{
				Console.WriteLine("servidor: " + e);
				respuesta = e.Message;
				estado = 500;
			}
		}
		byte[] bytes = respuesta as byte[] ?? Encoding.UTF8.GetBytes(respuesta.ToString());
		c.Response.StatusCode = estado;
		c.Response.OutputStream.Write(bytes, 0, bytes.Length);
		c.Response.Close();
	}

	object Responder(string ruta, HttpListenerRequest peticion, string cuerpo, ref int estado)
	{
		var campos = cuerpo.Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2)
			.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
		string token = (peticion.Headers["Authorization"] ?? string.Empty).Replace("Bearer ", string.Empty);
		string login = tokens.ContainsKey(token) ? tokens[token] : null;

		if (ruta == "feed.xml")
			return Leer("feed.xml");
		if (ruta.StartsWith("img/") && File.Exists(Path.Combine(datos, ruta)))
			return File.ReadAllBytes(Path.Combine(datos, ruta));
		if (ruta.StartsWith("resized/") && redimensionadas.ContainsKey(ruta))
			return redimensionadas[ruta];
		if (ruta == "resize_img.php")
			return Redimensionar(campos["source_img"], int.Parse(campos["width"]), int.Parse(campos["height"]), ref estado);
		if (ruta == "get-pois")
		{
			double[] centro = peticion.QueryString["location"].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			double radio = double.Parse(peticion.QueryString["radius"], CultureInfo.InvariantCulture) / 1000;
			return new JArray(pois.Where(p => Distancia(centro[0], centro[1], (double)p["lat"], (double)p["long"]) <= radio)).ToString();
		}
		if (ruta == "get-poi-detail")
		{
			var poi = (JObject)pois.FirstOrDefault(p => (string)p["_id"] == peticion.QueryString["id"])?.DeepClone();
			if (poi == null)
				return No(404, "POI not found", ref estado);
			poi["categories"] = new JArray(poi["categories"]);
			return poi.ToString();
		}
		if (ruta == "send-user-positions")
			return Guardar(posiciones, "posición", cuerpo);
		if (ruta == "api/register")
		{
			var nuevo = JObject.Parse(cuerpo);
			if (usuarios.Any(u => (string)u["login"] == (string)nuevo["login"] || (string)u["email"] == (string)nuevo["email"]))
				return No(400, "{\"title\":\"Login name or email already used!\"}", ref estado);
			nuevo["id"] = usuarios.Count + 1;
			usuarios.Add(nuevo);
			estado = 201;
			return string.Empty;
		}
		if (ruta == "api/authenticate")
		{
			var datosLogin = JObject.Parse(cuerpo);
			if (!usuarios.Any(u => (string)u["login"] == (string)datosLogin["username"] && (string)u["password"] == (string)datosLogin["password"]))
				return No(401, "{\"detail\":\"Bad credentials\"}", ref estado);
			string nuevoToken = Guid.NewGuid().ToString("N");
			tokens[nuevoToken] = (string)datosLogin["username"];
			return new JObject { ["id_token"] = nuevoToken }.ToString();
		}
		if (ruta.StartsWith("api/") && login == null)
			return No(401, "{\"detail\":\"Full authentication is required\"}", ref estado);
		if (ruta.StartsWith("api/users/"))
		{
			JObject u = usuarios.FirstOrDefault(x => (string)x["login"] == ruta.Substring("api/users/".Length));
			return u == null ? No(404, "User not found", ref estado) : new JObject { ["id"] = u["id"], ["login"] = u["login"], ["email"] = u["email"] }.ToString();
		}
		if (ruta == "api/sendForm")
			return Guardar(formularios, "formulario de " + login, cuerpo);
		if (ruta == "addRetargeting.php")
		{
			retargeting.Add(campos["field"].Split(new[] { "$$$" }, StringSplitOptions.None));
			return Guardar(null, "retargeting", campos["field"]);
		}
		if (ruta == "getRetargeting.php")
			return new JArray(retargeting.Where(r => r[0] == campos["field"])
				.Select(r => new JObject { ["customer_id"] = r[0], ["product_id"] = r[1], ["origin"] = r[2] })).ToString();
		return No(404, "Not found", ref estado);
	}

	static string No(int codigo, string texto, ref int estado)
	{
		estado = codigo;
		return texto;
	}

	static string Guardar(List<string> lista, string que, string cuerpo)
	{
		lista?.Add(cuerpo);
		Console.WriteLine("servidor: " + que + ": " + cuerpo);
		return "{\"result\":\"ok\"}";
	}

	/// <summary>
	/// Scales the source image to width (height 0 keeps the aspect) and answers its path under
	/// the resize base, named {width}_{height}_{file}.
	/// </summary>
	object Redimensionar(string origen, int ancho, int alto, ref int estado)
	{
		string fichero = Path.GetFileName(new Uri(origen).AbsolutePath);
		string ruta = Path.Combine(datos, "img", fichero);
		if (!File.Exists(ruta))
			return No(404, "Source image not found", ref estado);
		using (var fuente = new Bitmap(ruta))
		using (var escalada = new Bitmap(ancho, alto > 0 ? alto : Math.Max(1, fuente.Height * ancho / fuente.Width)))
		using (var flujo = new MemoryStream())
		{
			using (Graphics g = Graphics.FromImage(escalada))
				g.DrawImage(fuente, 0, 0, escalada.Width, escalada.Height);
			escalada.Save(flujo, ImageFormat.Png);
			string nombre = "resized/" + ancho + "_" + alto + "_" + fichero;
			redimensionadas[nombre] = flujo.ToArray();
			return nombre;
		}
	}

	static double Distancia(double lat1, double lon1, double lat2, double lon2)
	{
		double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
		double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
		return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
	}
}
