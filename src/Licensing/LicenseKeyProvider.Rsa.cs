/*
 * Implements RSA with PKCS#1 version 1.5 block padding on top of BigUnsigned, an unsigned integer
 * held as an array of 32-bit words. Pkcs1Rsa keeps the key as BigUnsigned fields filled by
 * ImportParameters. RawPublicEncrypt and RawPrivateDecrypt take and return blocks of exactly
 * keySizeBytes bytes, and every padded operation passes through one of them. Encryption builds a
 * type 2 block and decryption strips it again; signing builds a type 1 block of 0xFF bytes plus an
 * optional digest prefix and applies the private exponent, while verification applies the public
 * exponent and parses that block back. BigUnsigned reads big-endian byte arrays into
 * least-significant-first words and hands most of its operators to its Arithmetic helpers.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;

namespace Licensing
{
  internal partial class LicenseKeyProvider : LicenseProvider {
    #region Private Classes
    internal partial class Pkcs1Rsa : RSA {
      /// <summary>
      /// Modulus and exponent are always converted, while each private component stays null when
      /// absent, so a public-only import leaves privateExponent null and RawPrivateDecrypt then
      /// refuses to run.
      /// </summary>
      public override void ImportParameters(RSAParameters parameters) {
        modulus = new BigUnsigned(parameters.Modulus);
        exponent = new BigUnsigned(parameters.Exponent);
        primeP = !ReferenceEquals(parameters.P, null) ? new BigUnsigned(parameters.P) : null;
        primeQ = !ReferenceEquals(parameters.Q, null) ? new BigUnsigned(parameters.Q) : null;
        exponentP = !ReferenceEquals(parameters.DP, null) ? new BigUnsigned(parameters.DP) : null;
        exponentQ = !ReferenceEquals(parameters.DQ, null) ? new BigUnsigned(parameters.DQ) : null;
        crtCoefficient = !ReferenceEquals(parameters.InverseQ, null) ? new BigUnsigned(parameters.InverseQ) : null;
        privateExponent = !ReferenceEquals(parameters.D, null) ? new BigUnsigned(parameters.D) : null;
      }

      /// <summary>
      /// The stored numbers are turned back into byte arrays with eDLIul7Fp; the six private fields
      /// are read only when includePrivateParameters is true.
      /// </summary>
      public override RSAParameters ExportParameters(bool includePrivateParameters) {
        var result = new RSAParameters();
        result.Modulus = modulus.eDLIul7Fp();
        result.Exponent = exponent.eDLIul7Fp();
        if(includePrivateParameters) {
          result.P = primeP.eDLIul7Fp();
          result.Q = primeQ.eDLIul7Fp();
          result.DP = exponentP.eDLIul7Fp();
          result.DQ = exponentQ.eDLIul7Fp();
          result.InverseQ = crtCoefficient.eDLIul7Fp();
          result.D = privateExponent.eDLIul7Fp();
        }
        return result;
      }

      /// <summary>
      /// Requires data to be exactly one key block long and, read as a big-endian number, below the
      /// modulus; the number then goes through eOiZLTrvW with the public exponent and the modulus.
      /// </summary>
      public byte[] RawPublicEncrypt(byte[] data) { // standard RSA encryption
        if(data.Length != keySizeBytes)
          throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35420));

        if(ReferenceEquals(modulus, null))
          throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35492));

        var value = new BigUnsigned(data);
        if(value >= modulus) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35518));

        value = value.eOiZLTrvW(exponent, modulus);
        byte[] bytes = value.eDLIul7Fp();

        // When the bytes from eDLIul7Fp are fewer than keySizeBytes they are left-padded with
        // zeros, so a 127-byte result for a 128-byte key gains one leading 0x00.
        return PadToLength(bytes, keySizeBytes);
      }

      /// <summary>
      /// Mirrors RawPublicEncrypt with privateExponent in place of the public exponent, so it needs
      /// a key imported with its private components; SignDigestBlock also uses it as the
      /// private-key step.
      /// </summary>
      public byte[] RawPrivateDecrypt(byte[] data) { // standard RSA decryption
        if(data.Length != keySizeBytes)
          throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35564));

        if(ReferenceEquals(privateExponent, null))
          throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35636));

        var value = new BigUnsigned(data);
        if(value >= modulus) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35678));

        value = value.eOiZLTrvW(privateExponent, modulus);
        byte[] bytes = value.eDLIul7Fp();

        return PadToLength(bytes, keySizeBytes);
      }

      /// <summary>
      /// Checks key consistency: p times q must equal the modulus, and exponent.e9isKNQDB over phi
      /// = (p − 1)(q − 1) must give 1. For p = 5 and q = 11 the modulus must be 55 and phi is 4 ×
      /// 10 = 40.
      /// </summary>
      public bool VerifyPrimeFactors() {
        var product = primeP * primeQ;
        if(product != modulus)
          return false;

        var pMinusOne = primeP - 1;
        var qMinusOne = primeQ - 1;
        var phi = pMinusOne * qMinusOne;
        var inverse = exponent.e9isKNQDB(phi);
        if(inverse != 1) return false;

        return true;
      }

      public byte[] EncryptPkcs1(byte[] data, bool useOaep) {
        if(useOaep) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35724));
        int dataLength = data.Length;
        // Three bytes go to the 0x00, 0x02 header and the 0x00 separator, and at least eight
        // padding bytes are required; with a 128-byte key the message can be at most 128 − 3 − 8 =
        // 117 bytes.
        int paddingLength = keySizeBytes - 3 - dataLength;
        if(paddingLength < 8) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35794));
        byte[] block = new byte[keySizeBytes];
        block[0] = 0x00;
        block[1] = 0x02;
        var padding = new byte[paddingLength];
        var random = new RNGCryptoServiceProvider();
        random.GetBytes(padding);
        // No padding byte may be zero, since DecryptPkcs1 takes the first zero after the header as
        // the separator: a random zero becomes its index's low byte, and where that low byte is
        // itself zero the byte is forced to 1.
        for(int i = 0; i < paddingLength; i++){
          if(padding[i] == 0x00) padding[i] = (byte)i;
          if((byte)i == 0x00) padding[i] = 0x01;
        }
        // Resulting layout: header at 0–1, padding at 2 through paddingLength + 1, separator at
        // paddingLength + 2, then the message up to the block's end.
        Array.Copy(padding, 0, block, 2, paddingLength);
        block[paddingLength + 2] = 0x00;
        Array.Copy(data, 0, block, paddingLength + 3, dataLength);
        return RawPublicEncrypt(block);
      }

      /// <summary>
      /// Applies the private key, checks the 0x00, 0x02 header and returns every byte after the
      /// first zero found from index 2 on; a block with no such zero before its last byte throws.
      /// </summary>
      public byte[] DecryptPkcs1(byte[] data, bool useOaep) {  // private key decrypt
        if(useOaep) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35826));

        byte[] block = RawPrivateDecrypt(data);
        if(block[0] != 0x00 || block[1] != 0x02) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35896));

        int blockLength = block.Length;
        for(int i = 2; i < blockLength - 1; i++){
          if(block[i] != 0x00)
            continue;
          // Steps past the separator; in a 128-byte block with the zero at index 100, the message
          // is bytes 101–127, 27 bytes long.
          i++;
          int messageLength = blockLength - i;
          var message = new byte[messageLength];
          Array.Copy(block, i, message, 0, messageLength);
          return message;
        }
        throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(35946));
      }

      // returns an encoding index for the hash algorithm oid
      public HashKind GetHashKind(string oid) {
        // The OID is compared case-insensitively with the OIDs that CryptoConfig maps for two
        // names from DecodePayloadText, the first giving MD5 and the second SHA1; any other OID
        // throws.
        if(String.Compare(oid, CryptoConfig.MapNameToOID(ProcessMemoryAccess.StringResources.DecodePayloadText(35980)), true) == 0)
          return HashKind.MD5;
        else if(String.Compare(oid, CryptoConfig.MapNameToOID(ProcessMemoryAccess.StringResources.DecodePayloadText(35990)), true) == 0)
          return HashKind.SHA1;
        else
          throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(36002));
      }

      /// <summary>
      /// Only resolves the kind; the digest must already be computed by the caller.
      /// </summary>
      public byte[] SignWithHashName(byte[] digest, string oid) {
        HashKind kind = GetHashKind(oid);
        return SignDigestBlock(digest, kind);
      }

      /// <summary>
      /// Builds a type 1 block, 0x00 0x01, 0xFF padding, 0x00, then either the bare digest or a
      /// fixed prefix plus digest, and applies the private exponent to it.
      /// </summary>
      public byte[] SignDigestBlock(byte[] digest, HashKind kind) { // private key encrypt
        int digestLength = digest.Length;
        int paddingLength = 0;
        // For MD2, MD4 and MD5 the tail is 18 prefix bytes plus a 16-byte digest, 34 in all; for
        // SHA1 it is 15 plus 20, 35 in all. A kind with no case here keeps paddingLength 0 and is
        // rejected by the check below.
        switch(kind) {
        case HashKind.None:
          paddingLength = keySizeBytes - 3 - digestLength;
          break;
        case HashKind.MD2:
        case HashKind.MD4:
        case HashKind.MD5:
          if(digestLength != 16) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(36058));
          paddingLength = keySizeBytes - 3 - 34;
          break;
        case HashKind.SHA1:
          if(digestLength != 20) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(36126));
          paddingLength = keySizeBytes - 3 - 35;
          break;
        }

        if(paddingLength < 8) throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(36196));

        byte[] block = new byte[keySizeBytes];
        block[0] = 0; // first byte must be zero
        block[1] = 1; // second byte is one

        // With a 128-byte key and SHA1 this writes 90 bytes of 0xFF at indices 2–91; the separator
        // lands at 92, the prefix at 93–107 and the digest at 108–127.
        for(int i = 0; i < paddingLength; i++) block[i + 2] = 0xFF;

        block[paddingLength + 2] = 0; // separator

        switch(kind) {
        case HashKind.None:
          Array.Copy(digest, 0, block, paddingLength + 3, digestLength);
          break;
        case HashKind.MD2:
        case HashKind.MD4:
        case HashKind.MD5:
          Array.Copy(Md5Prefix, 0, block, paddingLength + 3, 18);
          // The MD-family kinds share Md5Prefix and differ only in the tail byte at offset 13,
          // which is overwritten with the numeric value of kind; VerifyDigestBlock reads that byte
          // back.
          block[paddingLength + 3 + 13] = (byte)kind;
          Array.Copy(digest, 0, block, paddingLength + 3 + 18, digestLength);
          break;
        case HashKind.SHA1:
          Array.Copy(Sha1Prefix, 0, block, paddingLength + 3, 15);
          Array.Copy(digest, 0, block, paddingLength + 3 + 15, digestLength);
          break;
        }
        return RawPrivateDecrypt(block);
      }

      // verify: decrypt and compare to hash
      public bool VerifyWithHashName(byte[] digest, string oid, byte[] signature) {
        HashKind kind = GetHashKind(oid);
        return VerifyDigestBlock(digest, signature, kind);
      }

      // public key decrypt
      public bool VerifyDigestBlock(byte[] digest, byte[] signature, HashKind kind) {
        // A signature of the wrong length yields false instead of the exception RawPublicEncrypt
        // would throw.
        int signatureLength = signature.Length;
        if(signatureLength != keySizeBytes) return false;

        // RawPublicEncrypt still throws when the signature, read as a number, is not below the
        // modulus.
        byte[] block = RawPublicEncrypt(signature);

        if(block[0] != 0x00 || block[1] != 0x01)
          return false;

        int blockLength = block.Length;
        // Walks the 0xFF padding from index 2; the first 0x00 starts the tail, and any other byte
        // ends the scan with false.
        for(int i = 2; i < blockLength - 1; i++){
          byte current = block[i];
          if(current == 0x00){
            i++;
            int remaining = blockLength - i;
            // A 34-byte tail is tried as the MD-family layout before the other cases, whatever
            // kind was passed: offset 13 must equal kind, and once that byte is zeroed the tail
            // must match Md5Prefix followed by the 16-byte digest.
            if(remaining == 34){
              if(block[i + 13] != (byte)kind) return false;
              block[i + 13] = 0x00;
              if(!BytesEqual(block, i, Md5Prefix, 0, 18))
                return false;
              return BytesEqual(block, i + 18, digest, 0, 16);
            }
            else if(remaining == 35 && kind == HashKind.SHA1){
              if(!BytesEqual(block, i, Sha1Prefix, 0, 15))
                return false;
              return BytesEqual(block, i + 15, digest, 0, 20);
            }
            else if(remaining == digest.Length && kind == HashKind.None) {
              return BytesEqual(block, i, digest, 0, remaining);
            }
            return false;
          }
          else if(current != 0xff) {
            break;
          }
        }
        return false;
      }

      /// <summary>
      /// The algorithm's runtime type decides the kind, so only the two types
      /// GetHashKindFromAlgorithm recognises are accepted.
      /// </summary>
      public byte[] SignHashAlgorithm(byte[] data, HashAlgorithm algorithm) {
        HashKind kind = GetHashKindFromAlgorithm(algorithm);
        byte[] digest = algorithm.ComputeHash(data);
        return SignDigestBlock(digest, kind);
      }

      public bool VerifyHashAlgorithm(byte[] data, HashAlgorithm algorithm, byte[] signature) {
        HashKind kind = GetHashKindFromAlgorithm(algorithm);
        byte[] digest = algorithm.ComputeHash(data);
        return VerifyDigestBlock(digest, signature, kind);
      }

      /// <summary>
      /// These overrides map straight to the raw, unpadded operations, so callers must pass a full
      /// key-sized block.
      /// </summary>
      public override byte[] EncryptValue(byte[] rgb) {
        return RawPublicEncrypt(rgb);
      }
      public override byte[] DecryptValue(byte[] rgb) {
        return RawPrivateDecrypt(rgb);
      }

      public override string KeyExchangeAlgorithm{
        get{
          return ProcessMemoryAccess.StringResources.DecodePayloadText(36228);
        }
      }

      public override string SignatureAlgorithm{
        get{
          return ProcessMemoryAccess.StringResources.DecodePayloadText(36262);
        }
      }

      public override int KeySize{
        get{
          // Reported in bits, bytes times eight, so 128 bytes give 1024; the setter always throws.
          return keySizeBytes << 3;
        }
        set{
          throw new ArgumentException();
        }
      }

      /// <summary>
      /// Drops every key number, so operations that need them can no longer run on this object.
      /// </summary>
      protected override void Dispose(bool disposing) {
        modulus = exponent = primeP = primeQ = exponentP = exponentQ = crtCoefficient = privateExponent = null;
      }

      // private functions
      private bool BytesEqual(byte[] left, int leftOffset, byte[] right, int rightOffset, int count) {
        // Callers must keep both ranges inside their arrays, or the indexing throws.
        for(int i = 0; i < count; i++) if(left[i + leftOffset] != right[i + rightOffset]) return false;
        return true;
      }

      // left-pad byte array with zeros up to the given length
      private byte[] PadToLength(byte[] data, int length) {
        int dataLength = data.Length;
        // An array already as long as length, or longer, comes back as the same instance.
        if(dataLength >= length) return data;
        byte[] padded = new byte[length];
        int padLength = length - dataLength;
        for(int i = 0; i < padLength; i++) padded[i] = 0x00;
        Array.Copy(data, 0, padded, padLength, dataLength);
        return padded;
      }

      // BEGIN - support for Base64 encoding (w/o additional references)
      private string ToBase64(BigUnsigned value) {
        byte[] bytes = value.eDLIul7Fp();
        return Convert.ToBase64String(bytes);
      }

      private bool TryReadXmlValue(System.Xml.XmlReader reader, string name, string expectedName, ref BigUnsigned value) {
        // On a case-insensitive name match the element text is read, base64-decoded and stored in
        // value; on a mismatch value is untouched and false is returned. Malformed base64 makes
        // Convert.FromBase64String throw FormatException.
        if(String.Compare(name, expectedName, true) != 0) return false;
        string text = reader.ReadString();
        byte[] bytes = Convert.FromBase64String(text);
        BigUnsigned parsed = new BigUnsigned(bytes);
        value = parsed;
        return true;
      }
      // END - support for Base64 encoding (w/o additional references)

      private HashKind GetHashKindFromAlgorithm(HashAlgorithm algorithm) {
        Type type = algorithm.GetType();
        // The runtime type is compared by reference, so a subclass of either hash type does not
        // match and ends in the exception.
        if(ReferenceEquals(type, Type.GetTypeFromHandle(TypeHandleSource.TypeHandleResolver.e53w34m968awCm9P85taUZe(16777328))))
          return HashKind.MD5;
        else if(ReferenceEquals(type, Type.GetTypeFromHandle(TypeHandleSource.TypeHandleResolver.e53w34m968awCm9P85taUZe(16777477))))
          return HashKind.SHA1;
        else
          throw new ArgumentException(ProcessMemoryAccess.StringResources.DecodePayloadText(36350));
      }

      /// <summary>
      /// The prefixes have 18 and 15 bytes, the counts SignDigestBlock copies and VerifyDigestBlock
      /// compares.
      /// </summary>
      static Pkcs1Rsa() {
        Md5Prefix = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 0, 5, 0, 4,16 };
        Sha1Prefix = new byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
      }
    }
    private partial class BigUnsigned {
      /// <summary>
      /// Number of significant words; the array may be longer, and the multiply operator and the
      /// copying constructors pass on or copy only the first wordCount entries.
      /// </summary>
      private uint wordCount;
      /// <summary>
      /// Least significant first: words[0] holds the lowest 32 bits.
      /// </summary>
      private uint[] words;
      /// <summary>
      /// Allocates length zero words and counts all of them; the multiply operator fills them and
      /// then calls eJ5J0SRt3.
      /// </summary>
      public BigUnsigned(Ordering sign, uint length) {
        wordCount = 1;
        words = new uint[length];
        wordCount = length;
      }

      /// <summary>
      /// The word array is cloned, so later changes to either number leave the other alone.
      /// </summary>
      public BigUnsigned(BigUnsigned other) {
        wordCount = 1;
        words = (uint[])other.words.Clone();
        wordCount = other.wordCount;
      }

      /// <summary>
      /// Copies the significant words into a new array of the given length, leaving spare room;
      /// length must be at least other.wordCount or the copy throws.
      /// </summary>
      public BigUnsigned(BigUnsigned other, uint length) {
        wordCount = 1;
        words = new uint[length];
        for(uint i = 0; i < other.wordCount; i++)
          words[i] = other.words[i];
        wordCount = other.wordCount;
      }

      /// <summary>
      /// Reads data as big-endian: the last four bytes form words[0], and one to three leftover
      /// leading bytes form the top word. For 01 02 03 04 05 this gives words[0] = 0x02030405 and
      /// words[1] = 0x01.
      /// </summary>
      public BigUnsigned(byte[] data) {
        wordCount = 1;
        wordCount = (uint)(data.Length >> 2);
        int remainder = (data.Length & 0x3);
        if(remainder != 0) wordCount++;
        words = new uint[wordCount];
        for(int i = data.Length - 1, j = 0; i >= 3; i -= 4, j++) {
          words[j] = (uint)((data[i - 3] << 24) | (data[i - 2] << 16) | (data[i - 1] << 8) | (data[i]));
        }
        switch(remainder) {
        case 1:
          words[wordCount - 1] = data[0];
          break;
        case 2:
          words[wordCount - 1] = (uint)((data[0] << 8) | (data[1]));
          break;
        case 3:
          words[wordCount - 1] = (uint)((data[0] << 16) | (data[1] << 8) | (data[2]));
          break;
        }
        eJ5J0SRt3();
      }

      public BigUnsigned(uint value) {
        wordCount = 1;
        words = new uint[] { value };
      }

      /// <summary>
      /// Low 32 bits first, then high, matching the word order.
      /// </summary>
      public BigUnsigned(ulong value) {
        wordCount = 1;
        words = new uint[] { (uint)value, (uint)(value >> 32) };
        wordCount = 2;
        eJ5J0SRt3();
      }

      public static implicit operator BigUnsigned(uint value) {
        return new BigUnsigned(value);
      }

      /// <summary>
      /// Lets int literals such as 0 and 1 be used with BigUnsigned; negative values throw
      /// ArgumentOutOfRangeException.
      /// </summary>
      public static implicit operator BigUnsigned(int value) {
        if(value < 0)
          throw new ArgumentOutOfRangeException(ProcessMemoryAccess.StringResources.DecodePayloadText(36396));
        return new BigUnsigned((uint)value);
      }

      public static implicit operator BigUnsigned(ulong value) {
        return new BigUnsigned(value);
      }

      // add
      public static BigUnsigned operator +(BigUnsigned left, BigUnsigned right) {
        // Adding zero returns a copy, not the other operand, so the result never shares a word
        // array with an input.
        if(left == 0) return new BigUnsigned(right);
        if(right == 0) return new BigUnsigned(left);

        return BigUnsigned.Arithmetic.eJey5l8V9(left, right);
      }

      // subtract
      public static BigUnsigned operator -(BigUnsigned left, BigUnsigned right) {
        // The result cannot be negative: a nonzero right with a zero left, or any right above
        // left, throws ArithmeticException, as 5 − 7 does through Less.
        if(right == 0) return new BigUnsigned(left);

        if(left == 0) throw new ArithmeticException();
        switch(BigUnsigned.Arithmetic.eKRQ7F5y5(left, right)) {
        case Ordering.Equal:
          return 0;
        case Ordering.Greater:
          return BigUnsigned.Arithmetic.e52eB5kj9(left, right);
        case Ordering.Less:
          throw new ArithmeticException();
        default:
          throw new Exception();
        }
      }

      // modulus int
      public static int operator %(BigUnsigned left, int divisor) {
        // A negative divisor is used as its absolute value and the result is negated.
        if(divisor > 0)
          return (int)BigUnsigned.Arithmetic.e9isKNQDB(left, (uint)divisor);
        else
          return -(int)BigUnsigned.Arithmetic.e9isKNQDB(left, (uint)(-divisor));
      }

      // modulus uint
      public static uint operator %(BigUnsigned left, uint divisor) {
        return BigUnsigned.Arithmetic.e9isKNQDB(left, divisor);
      }

      // modulus BigUnsigned
      public static BigUnsigned operator %(BigUnsigned left, BigUnsigned right) {
        // e2wNEGXRx yields a pair whose index 1 is used here and whose index 0 the division
        // operator uses.
        return BigUnsigned.Arithmetic.e2wNEGXRx(left, right)[1];
      }

      // divide int
      public static BigUnsigned operator /(BigUnsigned left, int divisor) {
        if(divisor > 0)
          return BigUnsigned.Arithmetic.eOiZLTrvW(left, (uint)divisor);
        else
          throw new ArithmeticException();
      }

      // divide BigUnsigned
      public static BigUnsigned operator /(BigUnsigned left, BigUnsigned right) {
        return BigUnsigned.Arithmetic.e2wNEGXRx(left, right)[0];
      }

      // multiply BigUnsigned
      public static BigUnsigned operator *(BigUnsigned left, BigUnsigned right) {
        if(left == 0 || right == 0) return 0;

        if(left.words.Length < left.wordCount)
          throw new IndexOutOfRangeException(ProcessMemoryAccess.StringResources.DecodePayloadText(36410));

        if(right.words.Length < right.wordCount)
          throw new IndexOutOfRangeException(ProcessMemoryAccess.StringResources.DecodePayloadText(36446));

        // A product of m-word and n-word numbers fits in m + n words, so 2 words times 3 words get
        // a 5-word result.
        BigUnsigned result = new BigUnsigned(Ordering.Greater, left.wordCount + right.wordCount);
        BigUnsigned.Arithmetic.eGo4RlVsk(left.words, 0, left.wordCount, right.words, 0, right.wordCount, result.words, 0);
        result.eJ5J0SRt3();
        return result;
      }

      // multiply int
      public static BigUnsigned operator *(BigUnsigned left, int factor) {
        // 0 and 1 are handled here, 1 returning a copy; other factors go to esS0voI3p.
        if(factor < 0)
          throw new ArithmeticException();
        if(factor == 0)
          return 0;
        if(factor == 1)
          return new BigUnsigned(left);

        return BigUnsigned.Arithmetic.esS0voI3p(left, (uint)factor);
      }

      // left shift int
      public static BigUnsigned operator <<(BigUnsigned value, int shift) {
        return BigUnsigned.Arithmetic.edAFajZIq(value, shift);
      }

      // right shift int
      public static BigUnsigned operator >>(BigUnsigned value, int shift) {
        return BigUnsigned.Arithmetic.e0oAtassn(value, shift);
      }

      // count bits
      public int BitLength() {
        eJ5J0SRt3();
        uint topWord = words[wordCount - 1];
        uint mask = SignBitMask;
        uint bits = 32;
        // Counts down from 32 for each clear bit of the top word, starting at SignBitMask and
        // moving right, then adds 32 for every word below it; three words add 64.
        for(; bits > 0 && (topWord & mask) == 0; bits--, mask >>= 1) ;
        bits += ((wordCount - 1) << 5);
        return (int)bits;
      }

      public bool TestBit(int bitIndex) {
        if(bitIndex < 0) throw new IndexOutOfRangeException(ProcessMemoryAccess.StringResources.DecodePayloadText(36482));
        // Bit 37, for example, sits in words[1] at offset 5; an index past the array throws
        // IndexOutOfRangeException from the array access.
        uint wordIndex = (uint)(bitIndex >> 5);
        byte bitOffset = (byte)(bitIndex & 31);
        uint mask = (uint)(1 << bitOffset);
        // OR-ing the mask leaves the word unchanged exactly when that bit is already set.
        return ((words[wordIndex] | mask) == words[wordIndex]);
      }
    }
    #endregion
  }
}
