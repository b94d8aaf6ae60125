/*
 * Encrypts and decrypts strings with Rijndael in ECB mode with PKCS7 padding. Encrypt turns UTF-8
 * plaintext into Base64 ciphertext, and Decipher reverses this. The one-argument overloads pass
 * the static key to the two-argument ones, and Decipher only recovers the text when given the key
 * that Encrypt used.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;




public class EncryptDecipherTool

{






    /// <summary>
    /// The key's UTF-8 byte length, not its character count, must be 16, 24 or 32, or setting Key
    /// throws.
    /// </summary>
    private static string key = "YOUR_32_CHAR_ENCRYPTION_KEY_HERE"; //32位字符



    /// <summary>

    /// 加密方法 使用默认key

    /// </summary>

    /// <param name="content"></param>

    /// <returns></returns>

    public static string Encrypt(string content)
    {

        return Encrypt(content, key);

    }



    /// <summary>

    /// 加密方法

    /// </summary>

    /// <param name="content">待加密内容</param>

    /// <param name="k">指定key</param>

    /// <returns></returns>

    public static string Encrypt(string content, string k)
    {

        byte[] keys = Encoding.UTF8.GetBytes(k);

        RijndaelManaged rijndael = new RijndaelManaged();

        rijndael.Key = keys;

        // ECB uses no IV, so only the key has to match between Encrypt and Decipher.
        rijndael.Mode = CipherMode.ECB;

        rijndael.Padding = PaddingMode.PKCS7;

        ICryptoTransform cryptoTransform = rijndael.CreateEncryptor();



        byte[] contents = Encoding.UTF8.GetBytes(content);

        byte[] result = cryptoTransform.TransformFinalBlock(contents, 0, contents.Length);



        return Convert.ToBase64String(result, 0, result.Length);

    }



    /// <summary>

    /// 解密方法 使用默认key

    /// </summary>

    /// <param name="content"></param>

    /// <returns></returns>

    public static string Decipher(string content)
    {

        return Decipher(content, key);

    }



    /// <summary>

    /// 解密方法

    /// </summary>

    /// <param name="content">密文</param>

    /// <param name="k">指定key</param>

    /// <returns></returns>

    public static string Decipher(string content, string k)       /// ,传入传出的全都是字符串
    {

        byte[] keys = Encoding.UTF8.GetBytes(k);    //密钥，加密和解密的钥匙一样

        RijndaelManaged rijndael = new RijndaelManaged();

        rijndael.Key = keys;

        rijndael.Mode = CipherMode.ECB;

        rijndael.Padding = PaddingMode.PKCS7;

        ICryptoTransform cryptoTransform = rijndael.CreateDecryptor();



        // Text that is not valid Base64 throws FormatException here; a wrong key usually surfaces
        // as a padding error from TransformFinalBlock.
        byte[] contents = Convert.FromBase64String(content); 

        byte[] result = cryptoTransform.TransformFinalBlock(contents, 0, contents.Length);     //传进去密文，传出来明文



        return Encoding.UTF8.GetString(result);

    }

}
