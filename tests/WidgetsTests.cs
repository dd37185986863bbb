/*
 * Checks the scene's UI widgets after the constructor opens section 5. These are the slider label,
 * the progress bar, the radial loader's wrap at 100, the flashing image's alpha range, the screen
 * rect measured from the top with its logged margins, drag handling on the list and carousel, and
 * a fresh touches list on each call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Jobs 23 to 29: the UI widgets of the scene.
public class WidgetsTests : Escenario
{
	public WidgetsTests()
	{
		// Every test here starts with section 5 open and one frame run.
		Teclear("pulsar menu mostrarSeccion 5");
		escena.Correr(0);
	}

	[Fact]
	public void EtiquetaDelDeslizadorEsElValorPorElMultiplicador()
	{
		Assert.Equal("0", En<Text>("valorDeslizador").text);
		Teclear("valor deslizador 0.376");
		// 0.376 times 100 is 37.6, which shows as "38".
		Assert.Equal("38", En<Text>("valorDeslizador").text);
	}

	[Fact]
	public void BarraDeProgresoLlenaElPorcentajeYSeVaciaAlCompletar()
	{
		Teclear("pulsar progreso TweenedSomeValue 45");
		// A value of 45 fills 0.45 of the image, and OnFullProgress empties it again.
		Assert.Equal(0.45f, En<Image>("progreso").fillAmount);
		Assert.Equal(45, En<ProgressBar>("progreso").Value);
		Teclear("pulsar progreso OnFullProgress");
		Assert.Equal(0f, En<Image>("progreso").fillAmount);
	}

	[Fact]
	public void CargadorRadialSubeYAlLlegarA100DaLaVueltaYOcultaElTexto()
	{
		float antes = En<Image>("barra").fillAmount;
		escena.Correr(0.1f);
		Assert.True(En<Image>("barra").fillAmount > antes);
		Assert.True(escena.Buscar("textoCargando").activeSelf);
		// load90 jumps near the top. Within 2 s the loader passes 100, hides its text and starts
		// again below 0.9.
		Teclear("pulsar cargador load90");
		Hasta(() => !escena.Buscar("textoCargando").activeSelf, 2);
		Assert.True(En<Image>("barra").fillAmount < 0.9f);
	}

	[Fact]
	public void DestelloVaYVieneHastaLaEscala()
	{
		var alfas = new List<float>();
		// Forty frames of 0.02 s span 0.8 s. The alpha must stay within 0 to 0.7 and vary by more
		// than 0.3.
		for (int i = 0; i < 40; i++)
		{
			escena.Correr(0.02f);
			alfas.Add(En<Image>("destello").color.a);
		}
		Assert.All(alfas, a => Assert.InRange(a, 0f, 0.7f));
		Assert.True(alfas.Max() - alfas.Min() > 0.3f);
	}

	[Fact]
	public void RectanguloDePantallaSeMideDesdeArribaYSusMargenesSeAnotan()
	{
		Rect r = RectUtil.GetScreenRect(escena.Buscar("marco").GetComponent<RectTransform>());
		// y is 420 from the top. The logged margins add up as 40+1000+40 and 420+1200+300, which
		// match a 1080 by 1920 screen.
		Assert.Equal(new[] { 40f, 420, 1000, 1200 }, new[] { r.x, r.y, r.width, r.height });
		Assert.DoesNotContain("_left", log);
		Teclear("pulsar menu mostrarSeccion 6");
		escena.Correr(0);
		// The margins are only logged once section 6 is opened.
		Assert.Contains("_left40 _right40 _top 420 _bottom 300", log);
	}

	[Fact]
	public void ArrastrarParaElLerpYElCarruselNoSeMueve()
	{
		Teclear("pulsar menu mostrarSeccion 2");
		escena.Correr(0);
		var arrastre = new PointerEventData { delta = new Vector2(0, 30) };
		var lista = En<ScrollRectMod>("lugares");
		// Starting a drag stops lerpH, and ending it turns lerpH back on.
		lista.OnBeginDrag(arrastre);
		Assert.False(En<AdviceManager>("lugares").lerpH);
		lista.OnEndDrag(arrastre);
		Assert.True(En<AdviceManager>("lugares").lerpH);

		Teclear("pulsar menu mostrarSeccion 5");
		var carrusel = En<PreventClickDrag>("carrusel");
		// A vertical drag of 30 leaves the carousel's vertical velocity at 0.
		carrusel.OnBeginDrag(arrastre);
		carrusel.OnDrag(arrastre);
		Assert.Equal(0f, carrusel.velocity.y);
	}

	[Fact]
	public void ToquesSonUnaListaNuevaDeLosDeInput()
	{
		Input.touches = new[] { new Touch { fingerId = 1 }, new Touch { fingerId = 2 } };
		List<Touch> toques = InputHelper.GetTouches();
		// Clearing the returned list does not affect the next call, which builds a new list from
		// the touches.
		toques.Clear();
		Assert.Equal(new[] { 1, 2 }, InputHelper.GetTouches().Select(t => t.fingerId));
	}
}
