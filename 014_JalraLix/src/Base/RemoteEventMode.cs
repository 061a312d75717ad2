namespace JalraLix.Base
{
	/// <summary>
	/// RemoteEventMode列挙体
	/// </summary>
	public enum RemoteEventMode
	{
		//アクティベート
		ActiveWindow = 0,
		//メニュー切り替え
		ActiveMenu = 1,
	}
}
