// Counter ids of the play records kept in scr_hensu.
public static class UNITY
{
	public const int ITEM_GET_NUM = 1105;	// treasure boxes opened (Update_Counter keeps it capped at 9999)
}
