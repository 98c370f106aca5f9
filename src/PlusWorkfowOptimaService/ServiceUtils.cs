/*
 * Helpers for bank account numbers that share one normalization: upper-case the text, strip spaces
 * and prefix PL to a 26-character national number. ValidateBankAccount then runs the IBAN mod-97
 * check, and GetBankNo takes the bank code. GetFirstDigits takes the leading digits, and
 * ValidatePolishBank checks for the PL prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PlusWorkfowOptimaService
{
	class ServiceUtils
	{
		public static Boolean ValidateBankAccount(string bankAccount)
		{
			try {
				bankAccount = bankAccount.ToUpper();
				if (String.IsNullOrEmpty(bankAccount))
				{
					return false;
				}
				// The pattern tests only the first character; the rest are checked only by the
				// parsing below.
				if (Regex.IsMatch(bankAccount, "^[A-Z0-9]"))
				{
					bankAccount = bankAccount.Replace(" ", string.Empty);
					if (bankAccount.Length == 26)
					{
						bankAccount = "PL" + bankAccount;
					}
					String rearranged = bankAccount.Substring(4, bankAccount.Length - 4) + bankAccount.Substring(0, 4);
					// Maps A to 10 through Z to 35, so the moved PL becomes 25 then 21.
					Int32 letterOffset = 'A' - 10;
					StringBuilder sb = new StringBuilder();
					foreach (Char c in rearranged)
					{
						int i;
						if (Char.IsLetter(c))
						{
							i = c - letterOffset;
						}
						else
						{
							i = Int32.Parse(c.ToString());
						}
						sb.Append(i);
					}
					String digits = sb.ToString();
					// Reduces the long digit string one digit at a time; remainder stays below 97,
					// so remainder*10+9 is at most 969 and fits an int.
					int remainder = Int32.Parse(digits.Substring(0, 1));
					for (int i = 1; i < digits.Length; i++)
					{
						int digit = Int32.Parse(digits.Substring(i, 1));
						remainder *= 10;
						remainder += digit;
						remainder %= 97;
					}
					return remainder == 1;
				}
				else
				{
					return false;
				}
			}
			catch (Exception e)
			{
				SystemLogger.logError("Error in ValidateBankAccount:" + e.Message);
				SystemLogger.logError("Stack:" + e.StackTrace);
				// Any exception, such as a character that is neither letter nor digit reaching
				// Int32.Parse, yields false.
				return false;
			}
		}

		public static String GetBankNo(string bankAccount) 
		{
			if (String.IsNullOrEmpty(bankAccount))
			{
				return "";
			}
			bankAccount = bankAccount.ToUpper();
			if (Regex.IsMatch(bankAccount, "^[A-Z0-9]"))
			{
				bankAccount = bankAccount.Replace(" ", string.Empty);
				if (bankAccount.Length == 26)
				{
					bankAccount = "PL" + bankAccount;
				}
				// Returns the eight characters after country code and check digits, the bank code
				// in a Polish IBAN; needs at least 12 characters after normalization.
				return bankAccount.Substring(4, 8);
			}
			return "";
		}

		public static String GetFirstDigits(string bankAccount)
		{
			if (String.IsNullOrEmpty(bankAccount))
			{
				return "";
			}
			bankAccount = bankAccount.ToUpper();
			String result = "";
			bankAccount = bankAccount.Replace(" ", string.Empty);
			int i = 0;
			foreach (Char c in bankAccount)
			{
				if (Char.IsNumber(c))
				{
					result = result + c;
					i++;
				}
					
				// Non-digits are skipped and the loop stops after eight digits, so PL61 1090 1014
				// gives 61109010.
				if (i > 7)
					break;
			}
			return result;
		}

		public static Boolean ValidatePolishBank(string bankAccount)
		{
			if (String.IsNullOrEmpty(bankAccount))
			{
				return false;
			}
			bankAccount = bankAccount.ToUpper();
		
			if (Regex.IsMatch(bankAccount, "^[A-Z0-9]"))
			{
				bankAccount = bankAccount.Replace(" ", string.Empty);
				// Only 26-character inputs starting with a digit get PL, so any other string
				// passes only if it already begins with PL, whatever its length.
				if ((bankAccount.Length == 26) && (Regex.IsMatch(bankAccount, "^[0-9]")))
				{
					bankAccount = "PL" + bankAccount;
				}
				
				if (Regex.IsMatch(bankAccount, "^(PL)"))
					return true;
				return false;
			}
			else
			{
				return false;
			}
		}
	}
}
