/// <summary>
/// Errors while getting the list of places.
/// </summary>
public enum ERROR_CATALOGO {
	ERROR_INICIO_SESION_APP,
	ERROR_DESCONOCIDOS_OBTENIENDO_PRODUCTOS
}
