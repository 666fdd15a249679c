/*
 * Guesses the text encoding of a byte array by checking it against a series of byte patterns. It
 * first looks for control bytes that point to UTF-16 or to binary data, then for pure 7-bit ASCII,
 * then for ISO-2022-JP escape sequences. Finally it scores the bytes as Shift_JIS, EUC-JP and
 * UTF-8 sequences and returns the encoding with the highest score, or null when nothing decides
 * it.
 */
using System.Text;

public static class EncGetCode 
{
    public static string str1 = string.Empty;
    public static string str2 = string.Empty;

	/// <summary>
	/// Each stage returns as soon as it decides, so the order of the stages sets priority. For
	/// example, a stray 0x00 beats every later test.
	/// </summary>
	public static Encoding GetCode(byte[] bytes)
	{
        int EOF = bytes.Length;
        byte b1, b2, b3, b4;
        bool notZero = false;
		// The first 0x00 that is followed by a byte of 0x7F or less returns Unicode at once. Any
		// other byte in the control set only marks the data as suspicious.
		for (int i = 0; i < EOF; i++) {
		    b1 = bytes[i];
			if (b1 <= 0x06 || b1 == 0x7F || b1 == 0xFF) {
			    notZero = true;
				if (b1 == 0x00 && i < EOF - 1 && bytes[i + 1] <= 0x7F) {
				    return Encoding.Unicode; //ucs-2le or ucs-4les
				}
			}
		}

		// Control bytes were seen but no UTF-16 pattern was found, so the data is treated as
		// undecidable rather than as text.
		if (notZero) {
		    return null;
		}

		// An empty array passes every earlier test and ends here as ASCII. ESC is excluded because
		// it starts the JIS escapes tested next.
		bool isAscii = true;
		for (int i = 0; i < EOF; i++) {
		    b1 = bytes[i];
			if (b1 == 0x1B || 0x80 <= b1) {
			    isAscii = false;
				break;
			}
		}

		if (isAscii) {
		    return Encoding.ASCII;
		}

		// assumption of being JIS when detecting "ESC $"
		for (int i = 0; i < EOF - 2; i++) {
			b1 = bytes[i];
			b2 = bytes[i + 1];
			b3 = bytes[i + 2];
			// Each ESC sequence that is recognised maps to the same code page. The 4-byte and
			// 6-byte forms are read only when enough bytes remain.
			if (b1 == 0x1B) {
				if (b2 == 0x24 && b3 == 0x40) {
				    return Encoding.GetEncoding(50220); //JIS_0208 1978 JIS
				}
				if (b2 == 0x24 && b3 == 0x42) {
				    return Encoding.GetEncoding(50220); //JIS_0208 1983 JIS
				}
				if (b2 == 0x28) {
					if (b3 == 0x42 || b3 == 0x4A) {
					    return Encoding.GetEncoding(50220); //JIS X 0201
					}
				}
				if (b2 == 0x28 && b3 == 0x49) {
				    return Encoding.GetEncoding(50220); //JIS X 0201 katakana
				}
				if (i < EOF - 3) {
					b4 = bytes[i + 3];
					if (b2 == 0x24 && b3 == 0x28 && b4 == 0x44) {
					    return Encoding.GetEncoding(50220); //JIS X 0212-1990
					}
					if (i < EOF - 5 && b2 == 0x26 && b3 == 0x40 && b4 == 0x1B && bytes[i + 4] == 0x24 && bytes[i + 5] == 0x42) {
					    return Encoding.GetEncoding(50220); //JIS X 0208 1990 JIS
					}
				}
			}
		}

		// assumption of being Shift_JIS and UTF-8
        int sjis = 0;
        int euc = 0;
        int utf8 = 0;
        // Each matching lead/trail pair adds 2 and skips its trail byte. This pass and the EUC and
        // UTF-8 passes each scan the whole array on their own.
        for (int i = 0; i < EOF - 1; i++) {
            b1 = bytes[i];
            b2 = bytes[i + 1];
            if (((0x81 <= b1 && b1 <= 0x9F) || (0xE0 <= b1 && b1 <= 0xFC)) && ((0x40 <= b2 && b2 <= 0x7E) || (0x80 <= b2 && b2 <= 0xFC))) {
                sjis += 2;
                i++;
            }
		}
		for (int i = 0; i < EOF - 1; i++) {
		    b1 = bytes[i];
		    b2 = bytes[i + 1];
            if (((0xA1 <= b1 && b1 <= 0xFE) && (0xA1 <= b2 && b2 <= 0xFE)) || (b1 == 0x8E && (0xA1 <= b2 && b2 <= 0xDF))) {
				euc += 2;
				i++;
			} else if (i < EOF - 2) {
				b3 = bytes[i + 2];
				if (b1 == 0x8F && (0xA1 <= b2 && b2 <= 0xFE) && (0xA1 <= b3 && b3 <= 0xFE)) {
					euc += 3;
					i += 2;
				}
			}
		}
		for (int i = 0; i < EOF - 1; i++) {
		    b1 = bytes[i];
		    b2 = bytes[i + 1];
			if  ((0xC0 <= b1 && b1 <= 0xDF) && (0x80 <= b2 && b2 <= 0xBF)) {
                utf8 += 2;
                i++;
            } else if (i < EOF - 2) {
                b3 = bytes[i + 2];
                if (((0xE0 <= b1 && b1 <= 0xEF) && (0x80 <= b2 && b2 <= 0xBF) && (0x80 <= b3 && b3 <= 0xBF))) {
                    utf8 += 3;
                    i += 2;
                }
            }
        }

		// Only a strict maximum wins, so a tie returns null. Worked example: E3 81 82 scores sjis
		// 2 (E3 81 is a pair), euc 0 and utf8 3, so UTF8 is returned.
		if (euc > sjis && euc > utf8) {
		    return Encoding.GetEncoding(51932); //eucjp-win
		} else if (sjis > euc && sjis > utf8) {
		    return Encoding.GetEncoding(932); //sjis-win
		} else if (utf8 > euc && utf8 > sjis) {
		    return Encoding.UTF8;
		}

		return null;
	}
}
