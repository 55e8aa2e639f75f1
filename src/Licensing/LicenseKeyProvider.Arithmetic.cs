/*
 * Arithmetic on unsigned big integers held as 32-bit words, lowest word first. The operators
 * reduce to a three-way compare, which trims both operands in place first, so word count alone can
 * decide order. Division normalizes both operands so the divisor's top bit is set, estimates each
 * quotient word from the top two words, corrects the estimate, and shifts the remainder back at
 * the end. Modular power squares and multiplies from the exponent's highest bit down and reduces
 * after each product. Results are trimmed before they are returned.
 */
using System;
using System.ComponentModel;

namespace Licensing
{
  internal partial class LicenseKeyProvider : LicenseProvider {
    // unsigned big integer: words[0] is the least significant word, wordCount the words in use
    private partial class BigUnsigned {
      public enum Ordering { Less = -1, Equal = 0, Greater = 1 }

      /// <summary>
      /// Division shifts the divisor until this bit is set in its highest word.
      /// </summary>
      private const uint SignBitMask = 0x80000000;

      // drop leading zero words, keeping at least one
      public void eJ5J0SRt3() {
        while(wordCount > 1 && words[wordCount - 1] == 0) wordCount--;
      }

      // big-endian bytes without leading zeros
      public byte[] eDLIul7Fp() {
        eJ5J0SRt3();
        // Four bytes per word.
        byte[] bytes = new byte[wordCount << 2];
        for(uint i = 0; i < wordCount; i++) {
          uint word = words[i];
          // Word i fills the four bytes that end 4*i bytes from the end, so words[0] comes last.
          // For example, two words put words[1] in bytes 0-3 and words[0] in bytes 4-7.
          int at = bytes.Length - 4 - (int)(i << 2);
          bytes[at] = (byte)(word >> 24);
          bytes[at + 1] = (byte)(word >> 16);
          bytes[at + 2] = (byte)(word >> 8);
          bytes[at + 3] = (byte)word;
        }
        // Leading zero bytes are stripped but the last byte is kept, so zero comes out as a single
        // 0 byte. For example, 0x1234 is laid out as 00 00 12 34 and returned as 12 34.
        int skip = 0;
        while(skip < bytes.Length - 1 && bytes[skip] == 0) skip++;
        byte[] result = new byte[bytes.Length - skip];
        Array.Copy(bytes, skip, result, 0, result.Length);
        return result;
      }

      // modular power: this ^ exponent mod modulus
      public BigUnsigned eOiZLTrvW(BigUnsigned exponent, BigUnsigned modulus) {
        BigUnsigned result = 1;
        // Reducing the base first keeps each product below modulus squared.
        BigUnsigned value = this % modulus;
        // Each exponent bit squares the result, and a set bit also multiplies by the base. For
        // example, 3^5 mod 7 with exponent 101b goes 1→3, 3→2, 2→4→5, and 243 mod 7 is 5.
        for(int bit = exponent.BitLength() - 1; bit >= 0; bit--) {
          result = (result * result) % modulus;
          if(exponent.TestBit(bit)) result = (result * value) % modulus;
        }
        // This reduction matters when the loop body never runs: 1 mod modulus is then 0 for
        // modulus 1.
        return result % modulus;
      }

      // greatest common divisor
      public BigUnsigned e9isKNQDB(BigUnsigned other) {
        BigUnsigned left = new BigUnsigned(this);
        BigUnsigned right = new BigUnsigned(other);
        // Euclid's method replaces (a, b) with (b, a mod b) until b is zero. For example, 48 and
        // 18 go to 18,12, then 12,6, then 6,0, giving 6.
        while(right != 0) {
          BigUnsigned remainder = left % right;
          left = right;
          right = remainder;
        }
        return left;
      }

      /// <summary>
      /// Each comparison operator maps onto the three-way compare, which trims both operands in
      /// place as a side effect.
      /// </summary>
      public static bool operator ==(BigUnsigned left, BigUnsigned right) {
        return Arithmetic.eKRQ7F5y5(left, right) == Ordering.Equal;
      }

      public static bool operator !=(BigUnsigned left, BigUnsigned right) {
        return Arithmetic.eKRQ7F5y5(left, right) != Ordering.Equal;
      }

      public static bool operator <(BigUnsigned left, BigUnsigned right) {
        return Arithmetic.eKRQ7F5y5(left, right) == Ordering.Less;
      }

      public static bool operator >(BigUnsigned left, BigUnsigned right) {
        return Arithmetic.eKRQ7F5y5(left, right) == Ordering.Greater;
      }

      public static bool operator <=(BigUnsigned left, BigUnsigned right) {
        // <= means "not Greater" and >= means "not Less", so Equal satisfies both.
        return Arithmetic.eKRQ7F5y5(left, right) != Ordering.Greater;
      }

      public static bool operator >=(BigUnsigned left, BigUnsigned right) {
        return Arithmetic.eKRQ7F5y5(left, right) != Ordering.Less;
      }

      private static class Arithmetic {
        // add
        public static BigUnsigned eJey5l8V9(BigUnsigned left, BigUnsigned right) {
          // Swapping so that left is the longer lets one loop cover every word, with right's
          // missing high words read as 0.
          if(left.wordCount < right.wordCount) { BigUnsigned swap = left; left = right; right = swap; }
          // One extra word holds the final carry. For example, 0xFFFFFFFF + 1 gives words {0, 1}.
          BigUnsigned result = new BigUnsigned(Ordering.Greater, left.wordCount + 1);
          ulong carry = 0;
          for(uint i = 0; i < left.wordCount; i++) {
            // Two words plus a carry fit in a ulong without overflow.
            carry += (ulong)left.words[i] + (i < right.wordCount ? right.words[i] : 0u);
            result.words[i] = (uint)carry;
            carry >>= 32;
          }
          result.words[left.wordCount] = (uint)carry;
          result.eJ5J0SRt3();
          return result;
        }

        // compare
        public static Ordering eKRQ7F5y5(BigUnsigned left, BigUnsigned right) {
          left.eJ5J0SRt3();
          right.eJ5J0SRt3();
          // Once leading zero words are trimmed, more words means a larger value.
          if(left.wordCount != right.wordCount)
            return left.wordCount > right.wordCount ? Ordering.Greater : Ordering.Less;
          // With equal lengths, the first differing word from the top decides.
          for(int i = (int)left.wordCount - 1; i >= 0; i--) {
            if(left.words[i] != right.words[i])
              return left.words[i] > right.words[i] ? Ordering.Greater : Ordering.Less;
          }
          return Ordering.Equal;
        }

        // subtract, left greater than right
        public static BigUnsigned e52eB5kj9(BigUnsigned left, BigUnsigned right) {
          // The precondition is left >= right, so no borrow can remain past the top word and the
          // result fits in left's length.
          BigUnsigned result = new BigUnsigned(Ordering.Greater, left.wordCount);
          long borrow = 0;
          for(uint i = 0; i < left.wordCount; i++) {
            // A long lets a negative difference signal a borrow, and the cast keeps the low 32
            // bits. For example, 0 - 1 stores 0xFFFFFFFF and sets borrow to 1.
            long difference = (long)left.words[i] - (i < right.wordCount ? right.words[i] : 0u) - borrow;
            result.words[i] = (uint)difference;
            borrow = difference < 0 ? 1 : 0;
          }
          result.eJ5J0SRt3();
          return result;
        }

        // remainder by a word
        public static uint e9isKNQDB(BigUnsigned value, uint divisor) {
          ulong remainder = 0;
          for(int i = (int)value.wordCount - 1; i >= 0; i--)
            remainder = ((remainder << 32) | value.words[i]) % divisor;
          return (uint)remainder;
        }

        // quotient by a word
        public static BigUnsigned eOiZLTrvW(BigUnsigned value, uint divisor) {
          BigUnsigned result = new BigUnsigned(Ordering.Greater, value.wordCount);
          ulong remainder = 0;
          for(int i = (int)value.wordCount - 1; i >= 0; i--) {
            ulong current = (remainder << 32) | value.words[i];
            // Each quotient word fits 32 bits because the running remainder is below the divisor.
            result.words[i] = (uint)(current / divisor);
            remainder = current % divisor;
          }
          result.eJ5J0SRt3();
          return result;
        }

        // { quotient, remainder }, by long division on normalized words
        public static BigUnsigned[] e2wNEGXRx(BigUnsigned left, BigUnsigned right) {
          // When left < right, the quotient is 0 and the remainder is a copy of left.
          if(eKRQ7F5y5(left, right) == Ordering.Less) return new BigUnsigned[] { 0, new BigUnsigned(left) };
          // A one-word divisor goes to the word routines, because the loop below reads v[n - 2].
          if(right.wordCount == 1) return new BigUnsigned[] { eOiZLTrvW(left, right.words[0]), e9isKNQDB(left, right.words[0]) };

          int n = (int)right.wordCount, m = (int)left.wordCount;
          int shift = 0;
          // The compare above trimmed right, so its top word is nonzero and this loop ends. The
          // count of leading zeros becomes the shift that sets the top bit, which keeps each
          // estimate at most two above the true digit.
          for(uint top = right.words[n - 1]; (top & SignBitMask) == 0; top <<= 1) shift++;
          uint[] v = edAFajZIq(right, shift).words;
          // u has one extra high word to take the bits shifted out of left's top word.
          uint[] u = new uint[m + 1];
          BigUnsigned shifted = edAFajZIq(left, shift);
          Array.Copy(shifted.words, u, shifted.wordCount);

          // The quotient has m - n + 1 words, and j walks from the top digit down.
          BigUnsigned quotient = new BigUnsigned(Ordering.Greater, (uint)(m - n + 1));
          for(int j = m - n; j >= 0; j--) {
            // The digit is estimated from the top two words of the current window divided by the
            // divisor's top word.
            ulong numerator = ((ulong)u[j + n] << 32) | u[j + n - 1];
            ulong qhat = numerator / v[n - 1];
            ulong rhat = numerator % v[n - 1];
            // The || means the product is formed only when qhat fits a word, so it fits a ulong.
            // The loop stops once rhat passes 32 bits, where the test can no longer hold.
            while(qhat > 0xFFFFFFFF || qhat * v[n - 2] > ((rhat << 32) | u[j + n - 2])) {
              qhat--;
              rhat += v[n - 1];
              if(rhat > 0xFFFFFFFF) break;
            }
            // This subtracts qhat times the divisor from window u[j..j+n]. t >> 32 is -1 when a
            // low step went negative, which adds one to the next borrow.
            long borrow = 0, t;
            for(int i = 0; i < n; i++) {
              ulong product = qhat * v[i];
              t = u[i + j] - borrow - (long)(product & 0xFFFFFFFF);
              u[i + j] = (uint)t;
              borrow = (long)(product >> 32) - (t >> 32);
            }
            t = u[j + n] - borrow;
            u[j + n] = (uint)t;
            // A negative top word means qhat was one too big. The divisor is added back once, and
            // the top word's 32-bit add drops the carry that cancels the earlier wrap.
            if(t < 0) {
              qhat--;
              ulong carry = 0;
              for(int i = 0; i < n; i++) {
                carry += (ulong)u[i + j] + v[i];
                u[i + j] = (uint)carry;
                carry >>= 32;
              }
              u[j + n] += (uint)carry;
            }
            quotient.words[j] = (uint)qhat;
          }
          quotient.eJ5J0SRt3();
          // The low n words of u now hold the remainder, still scaled by 2^shift.
          BigUnsigned remainder = new BigUnsigned(Ordering.Greater, (uint)n);
          Array.Copy(u, remainder.words, n);
          remainder.eJ5J0SRt3();
          // Shifting right by the same amount undoes the normalization. For example, shift 3 turns
          // a scaled 40 back into 5.
          return new BigUnsigned[] { quotient, e0oAtassn(remainder, shift) };
        }

        // schoolbook multiply of two word ranges, added into result
        public static void eGo4RlVsk(uint[] left, uint leftOffset, uint leftLength, uint[] right, uint rightOffset, uint rightLength, uint[] result, uint resultOffset) {
          // Row i adds left[i] times right into result from position i, then stores the row's
          // carry one word past it. For example, {0xFFFFFFFF} times {2} gives 0xFFFFFFFE and a
          // carry of 1.
          for(uint i = 0; i < leftLength; i++) {
            ulong carry = 0;
            for(uint j = 0; j < rightLength; j++) {
              // (2^32-1)^2 + 2(2^32-1) equals 2^64-1, so the sum still fits a ulong.
              carry += (ulong)left[leftOffset + i] * right[rightOffset + j] + result[resultOffset + i + j];
              result[resultOffset + i + j] = (uint)carry;
              carry >>= 32;
            }
            result[resultOffset + i + rightLength] = (uint)carry;
          }
        }

        // multiply by a word
        public static BigUnsigned esS0voI3p(BigUnsigned value, uint factor) {
          // One extra word holds the carry out of the top.
          BigUnsigned result = new BigUnsigned(Ordering.Greater, value.wordCount + 1);
          eGo4RlVsk(value.words, 0, value.wordCount, new uint[] { factor }, 0, 1, result.words, 0);
          result.eJ5J0SRt3();
          return result;
        }

        // shift left
        public static BigUnsigned edAFajZIq(BigUnsigned value, int shift) {
          // The shift splits into whole words and leftover bits. For example, 37 gives wordShift 1
          // and bitShift 5.
          int wordShift = shift >> 5, bitShift = shift & 31;
          BigUnsigned result = new BigUnsigned(Ordering.Greater, value.wordCount + (uint)wordShift + 1);
          for(int i = 0; i < value.wordCount; i++) {
            // Each source word spreads over two result words: the low half at i + wordShift and
            // the high half one above.
            ulong shifted = (ulong)value.words[i] << bitShift;
            result.words[i + wordShift] |= (uint)shifted;
            result.words[i + wordShift + 1] |= (uint)(shifted >> 32);
          }
          result.eJ5J0SRt3();
          return result;
        }

        // shift right
        public static BigUnsigned e0oAtassn(BigUnsigned value, int shift) {
          int wordShift = shift >> 5, bitShift = shift & 31;
          // Shifting out every word leaves zero.
          if(wordShift >= value.wordCount) return 0;
          BigUnsigned result = new BigUnsigned(Ordering.Greater, value.wordCount - (uint)wordShift);
          for(int i = wordShift; i < value.wordCount; i++) {
            // Placing the word in the high half before the right shift keeps the dropped bits in
            // the low half. For example, bitShift 4 on 0x12345678 gives 0x01234567 and 0x80000000.
            ulong shifted = ((ulong)value.words[i] << 32) >> bitShift;
            result.words[i - wordShift] |= (uint)(shifted >> 32);
            // The low-half bits belong to the word below, which the first source word lacks.
            if(i > wordShift) result.words[i - wordShift - 1] |= (uint)shifted;
          }
          result.eJ5J0SRt3();
          return result;
        }
      }
    }
  }
}
