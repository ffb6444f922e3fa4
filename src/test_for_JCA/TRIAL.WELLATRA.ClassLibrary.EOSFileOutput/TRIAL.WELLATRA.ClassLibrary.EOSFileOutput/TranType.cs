namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// トランザクションの種類
	/// </summary>
	public enum TranType
	{
		/// <summary>トランザクションなし</summary>
		DEFAULT,
		/// <summary>トランザクション内で実行（成功でコミット、失敗でロールバック）</summary>
		UPDATE
	}
}
