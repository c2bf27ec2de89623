using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Encrypt and Decrypt must derive salt, key and IV the same way, or earlier output can no longer
/// be decrypted.
/// </summary>
public static class EncryptionPlugin{

 private static readonly string _key = "ENCRYPTION_KEY_PLACEHOLDER"; 
 
 internal static string Encrypt(string inStr){
  ///     CRIA UM VETOR COM O TAMANHO DA CHAVE  ///
   byte[]  keyVector = new byte[8];
   // The salt is the first 8 UTF-8 bytes of the key, zero-padded if the key is shorter.
   // Rfc2898DeriveBytes rejects salts under 8 bytes.
   byte[] charKeyVector = System.Text.Encoding.UTF8.GetBytes(_key);  int len = Math.Min(charKeyVector.Length,keyVector.Length);  for(int i =0 ;i < len;i++) keyVector[i] = charKeyVector[i];
   string cryptedStr;
            AesManaged aes = new AesManaged(); 
  // Key bytes are drawn before IV bytes from a single derivation stream. Decrypt must keep this
  // order.
  Rfc2898DeriveBytes rfcRfc2898DeriveBytes = new Rfc2898DeriveBytes(_key, keyVector);  aes.Key = rfcRfc2898DeriveBytes.GetBytes(aes.KeySize / 8);  aes.IV = rfcRfc2898DeriveBytes.GetBytes(aes.BlockSize / 8);
  ICryptoTransform encryptor = aes.CreateEncryptor();
  byte[] clearBytes = Encoding.UTF8.GetBytes(inStr);
  // With the default CBC mode and PKCS7 padding, 5 input bytes become 16 cipher bytes, or 24
  // Base64 characters.
  byte[] cipherBytes = encryptor.TransformFinalBlock(clearBytes, 0, clearBytes.Length);
  cryptedStr = Convert.ToBase64String(cipherBytes);
  return cryptedStr;
 }

internal static string Decrypt(string inStr){
 ///     CRIA UM VETOR COM O TAMANHO DA CHAVE  ///
  byte[]  keyVector = new byte[8];
  byte[] charKeyVector = System.Text.Encoding.UTF8.GetBytes(_key);  int len = Math.Min(charKeyVector.Length,keyVector.Length); for(int i =0 ;i < len;i++) keyVector[i] = charKeyVector[i];  
  string clearStr;
  AesManaged aes = new AesManaged(); 
  ///    DERIVA A CHAVE PARA EMBARALHAR    ///
  Rfc2898DeriveBytes rfcRfc2898DeriveBytes = new Rfc2898DeriveBytes(_key, keyVector);  aes.Key = rfcRfc2898DeriveBytes.GetBytes(aes.KeySize / 8);  aes.IV = rfcRfc2898DeriveBytes.GetBytes(aes.BlockSize / 8);
  ICryptoTransform decryptor = aes.CreateDecryptor();//CRIA O OBJETO PARA DESCRIPTOGRAFAR
  // A string that is not valid Base64 throws FormatException here.
  byte[] cipherBytes = Convert.FromBase64String(inStr);//CONVERTE A STR PARA UM VETOR de BYTES
  // Input not produced by Encrypt with this key usually fails the padding check and throws
  // CryptographicException.
  byte[] clearBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);//DESCRIPTOGRAFA
  clearStr = Encoding.UTF8.GetString(clearBytes,0,clearBytes.Length);//CONVERTE DE VOLTA PARA STRING
  return clearStr;
 }

}
