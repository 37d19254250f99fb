using System.Globalization;

namespace Shared.Util
{
    /// <summary>GS1 number rules: the mod-10 check digit, SSCC building and YYMMDD dates.</summary>
    public static class Gs1Util
    {
        /// <summary>Length of an SSCC: extension digit, company prefix and serial reference (17 digits) plus the check digit.</summary>
        public const int SsccLength = 18;

        /// <summary>The SSCC extension digit of every SSCC this client creates.</summary>
        public const int SsccExtensionDigit = 0;

        /// <summary>
        /// The GS1 mod-10 check digit of <paramref name="digits"/> (the code without its check digit): from the
        /// rightmost digit, digits are weighted 3, 1, 3, 1, ...; the check digit brings the sum up to a multiple
        /// of 10. Example: "0952123454321" gives 3 (GTIN 09521234543213).
        /// </summary>
        public static int CalculateCheckDigit(string digits)
        {
            ArgumentNullException.ThrowIfNull(digits);
            if (digits.Length == 0 || !digits.All(char.IsAsciiDigit))
            {
                throw new ArgumentException("Only the digits 0-9 are allowed.", nameof(digits));
            }

            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int digit = digits[digits.Length - 1 - i] - '0';
                sum += i % 2 == 0 ? digit * 3 : digit;
            }

            return (10 - sum % 10) % 10;
        }

        /// <summary>True when <paramref name="code"/> is all digits and its last digit is the GS1 check digit of the rest.</summary>
        public static bool HasValidCheckDigit(string? code)
        {
            if (string.IsNullOrEmpty(code) || code.Length < 2 || !code.All(char.IsAsciiDigit))
            {
                return false;
            }

            return CalculateCheckDigit(code[..^1]) == code[^1] - '0';
        }

        /// <summary>
        /// Builds an 18-digit SSCC: extension digit + company prefix + serial reference (left-padded with zeros
        /// to fill 17 digits) + check digit. Throws when the prefix is not numeric or the serial does not fit.
        /// </summary>
        public static string CreateSscc(int extensionDigit, string companyPrefix, long serialReference)
        {
            if (extensionDigit is < 0 or > 9)
            {
                throw new ArgumentOutOfRangeException(nameof(extensionDigit), "The extension digit must be 0-9.");
            }

            string prefix = companyPrefix?.Trim() ?? string.Empty;
            if (prefix.Length is < 4 or > 12 || !prefix.All(char.IsAsciiDigit))
            {
                throw new ArgumentException($"Invalid GS1 company prefix '{companyPrefix}'.", nameof(companyPrefix));
            }

            int serialLength = SsccLength - 2 - prefix.Length;
            string serial = serialReference.ToString(CultureInfo.InvariantCulture);
            if (serialReference < 0 || serial.Length > serialLength)
            {
                throw new ArgumentOutOfRangeException(nameof(serialReference), $"The serial reference {serialReference} does not fit in {serialLength} digits.");
            }

            string body = extensionDigit.ToString(CultureInfo.InvariantCulture) + prefix + serial.PadLeft(serialLength, '0');
            return body + CalculateCheckDigit(body).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a GS1 date (YYMMDD). The century follows the GS1 rule (a year more than 50 years ahead is taken
        /// from the previous century, more than 49 years back from the next one); day 00 means the last day of
        /// the month.
        /// </summary>
        public static DateTime? ParseDate(string? yymmdd)
        {
            if (yymmdd is null || yymmdd.Length != 6 || !yymmdd.All(char.IsAsciiDigit))
            {
                return null;
            }

            int yy = int.Parse(yymmdd[..2], CultureInfo.InvariantCulture);
            int month = int.Parse(yymmdd[2..4], CultureInfo.InvariantCulture);
            int day = int.Parse(yymmdd[4..], CultureInfo.InvariantCulture);
            if (month is < 1 or > 12)
            {
                return null;
            }

            int currentYear = DateTime.Today.Year;
            int century = currentYear / 100 * 100;
            int difference = yy - currentYear % 100;
            if (difference >= 51)
            {
                century -= 100;
            }
            else if (difference <= -50)
            {
                century += 100;
            }

            int year = century + yy;
            int daysInMonth = DateTime.DaysInMonth(year, month);
            if (day == 0)
            {
                day = daysInMonth;
            }

            return day <= daysInMonth ? new DateTime(year, month, day) : null;
        }
    }
}
