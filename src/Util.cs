/*
 * Hashes a string with SHA-256 over its UTF-8 bytes and returns the 32-byte digest as 64 lowercase
 * hex characters. On any exception, including a null input, it shows an error box and returns an
 * empty string.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;

namespace Evsalin
{
    public static class Util
    {
        public static string ComputeSha256Hash(string rawData)
        {
            try
            {
                 using (SHA256 sha256Hash = SHA256.Create())
                {
                    // UTF-8로 바이트 배열로 변환
                    byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                    // 바이트 배열을 16진수 문자열로 변환
                    StringBuilder builder = new StringBuilder();
                    foreach (byte b in bytes)
                    {
                        // The x2 format gives two lowercase digits per byte and keeps leading
                        // zeros, so 0x0A becomes 0a and the result is always 64 characters.
                        builder.Append(b.ToString("x2"));
                    }
                    
                    return builder.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("비밀번호 해싱 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }
        }
    }
}
