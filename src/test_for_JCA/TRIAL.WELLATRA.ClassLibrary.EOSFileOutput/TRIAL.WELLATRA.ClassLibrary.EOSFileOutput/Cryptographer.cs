/*
 * Decrypts Base64 setting values with the fixed 16-byte key and IV held in the static fields.
 * RijndaelManaged's defaults supply the block size, mode and padding that the summary names.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TRIAL.WELLATRA.Cryptography
{
	/// <summary>
	/// 設定値（ユーザーID・パスワード）の暗号の復号
	/// </summary>
	public class Cryptographer
	{
		#region コンストラクタ
		private Cryptographer(){}
		#endregion

		#region メソッド
		/// <summary>
		/// Base64のAES-128-CBC（PKCS7）暗号文を復号する
		/// </summary>
		/// <param name="cipherText">Base64の暗号文</param>
		/// <returns>平文</returns>
		public static string Decrypt(string cipherText)
		{
			// Invalid Base64 throws a FormatException here, before any cipher object is created.
			byte[] cipher = Convert.FromBase64String(cipherText);
			RijndaelManaged aes = new RijndaelManaged();
			try
			{
				ICryptoTransform decryptor = aes.CreateDecryptor(KEY, IV);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
			finally
			{
				// Clear runs even when TransformFinalBlock throws, for example on bad padding, so
				// the cipher object is always released.
				aes.Clear();
			}
		}
		#endregion

		#region 変数宣言
		//ライブラリの鍵（2349e1ebaac45d2c99ea3820ed9152d9）
		private static readonly byte[] KEY = new byte[]{0x64, 0x68, 0xde, 0xd2, 0xdb, 0xd7, 0x5c, 0x56, 0xF9, 0xaf, 0x61, 0x7A, 0xec, 0xE7, 0x22, 0xb4};
		//初期化ベクトル（506ba9161b58e5a9b539ab6a2ee36f08）
		private static readonly byte[] IV = new byte[]{0x50, 0x6b, 0xa9, 0x16, 0x1b, 0x58, 0xe5, 0xa9, 0xb5, 0x39, 0xab, 0x6a, 0x2e, 0xe3, 0x6f, 0x08};
		#endregion
	}
}
