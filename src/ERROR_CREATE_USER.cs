/// <summary>
/// Account creation errors; each name is also the id of its text in languages.
/// </summary>
public enum ERROR_CREATE_USER {
	ERROR_USER_NO_VALIDO,
	ERROR_PASS_NO_COINCIDE,
	ERROR_USER_EXISTE,
	ERROR_PASS_INSUFICIENTE
}
