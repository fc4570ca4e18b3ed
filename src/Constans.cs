/// <summary>
/// Holds compile-time constants for app identity, platform and server addresses; most endpoint
/// values are relative paths, while InstallCheck and PolicyURL are complete absolute addresses.
/// </summary>
public static class Constans
{
	public const string バンドル名 = "jp.dorlero.sunflower";
	public const string アプリ名 = "太陽に憧れて";
	public const string バンドルバージョン = "1.0.3";
	/// <summary>
	/// Stored as a string, so ordinal comparison is lexical: "103" sorts before "99".
	/// </summary>
	public const string バージョン = "103";

	public const string OS = "android";
	public const string AppBundle = "sunflower";

	public const string and_aid = "YOUR_ANDROID_APP_ID";
	public const string ios_aid = "YOUR_IOS_APP_ID";

	public const string baseurl = @"https://games.example/";
	public const string subbaseurl = @"http://signs.example/";
	public const string AndroidInstalCheckURL = "access_a.php";
	public const string iOSInstalCheckURL = "access_i.php";
	public const string ActPackageURL = "api/escape/actpackage.php";
	public const string ShareURL = "share/str.php";
	public const string LoadXML_a_URL = "init_and.php";
	public const string LoadXML_i_URL = "init_ios.php";
	public const string RegistryURL = "api/escape/appli_log.php";

	public const string InstallCheck = @"https://games.example/api/escape/installcheck.php";
	public const string EscapeBannerURL = @"api/escape/escape_icon.php";

	public const string PolicyURL = "https://games.example/api/template/escape/privacypolicy.html";

	/// <summary>
	/// Being decimal, mixing it with float or double needs an explicit cast.
	/// </summary>
	public const decimal DamagePopupMedium = 20;
}
