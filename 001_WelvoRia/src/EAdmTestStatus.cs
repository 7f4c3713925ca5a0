/// <summary>
/// Grade of one admittance value against its limits. The limit tables name the values eInit,
/// ePass, eWarning and eFail; the admittance tool names pass and fail EAdmTestStatusPass and
/// EAdmTestStatusFailTool. Both spellings are the same values.
/// </summary>
public enum EAdmTestStatus
{
	eInit = 0,
	ePass = 1,
	eWarning = 2,
	eFail = 3,
	EAdmTestStatusPass = ePass,
	EAdmTestStatusFailTool = eFail,
}
