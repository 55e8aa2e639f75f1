using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace Licensing
{
	internal partial class LicenseKeyProvider : LicenseProvider
	{
		/// <summary>
		/// Lock shared by the evaluation watchers.
		/// </summary>
		private static readonly object eARShddaZG = new object();

		private const string ProviderName = "Automation.Common";

		private const string ProviderKey = "Automation.Common.state";

		/// <summary>
		/// Grants a licence only while the store holds a verified licence or a running evaluation.
		/// Otherwise it returns null, and LicenseManager raises the LicenseException.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			IntelliLock.Licensing.LicenseStatus status = CustomStorage.SettingsStore.eZfxpXwHd().Status;
			if (status == IntelliLock.Licensing.LicenseStatus.Licensed || status == IntelliLock.Licensing.LicenseStatus.EvaluationMode)
			{
				return new TrialLicense(instance, type.FullName);
			}
			return null;
		}

		/// <summary>
		/// The six flags in the order received, each as '1' or '0'.
		/// </summary>
		internal static string e6kkiJA7L(bool a, bool b, bool c, bool d, bool e, bool f)
		{
			StringBuilder rule = new StringBuilder();
			foreach (bool flag in new bool[] { a, b, c, d, e, f })
			{
				rule.Append(flag ? '1' : '0');
			}
			return rule.ToString();
		}

		/// <summary>
		/// True when the user is an administrator, so machine-wide keys are used.
		/// </summary>
		private static bool eSk71vgLH()
		{
			try
			{
				return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the text to the named file in the folder as UTF-16, replacing any older file.
		/// </summary>
		private static void eYkN3Jk9U(string folder, string name, string text)
		{
			File.WriteAllBytes(Path.Combine(folder, name), Encoding.Unicode.GetBytes(text));
		}

		private static void ShowMessage(string text)
		{
			System.Windows.Forms.MessageBox.Show(text);
		}

		[DllImport("user32.dll")]
		private static extern bool EnableWindow(IntPtr hWnd, bool enable);

		[DllImport("kernel32.dll")]
		private static extern bool TerminateProcess(IntPtr process, uint exitCode);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();

		internal enum HashKind
		{
			None,
			MD2 = 2,
			MD4 = 4,
			MD5 = 5,
			SHA1
		}

		/// <summary>
		/// Evaluation limits and the texts shown when one is passed.
		/// </summary>
		private class EvaluationSettings
		{
			// Day limit, run limit and expiry date.
			internal int eTiL7ds4x;

			internal int eEYsLKU6C;

			internal DateTime epvW8S1wR;

			// Expire on a set count of over-limit checks, show the day, run and date messages,
			// and end the process.
			internal bool eSx4BfgMy;

			internal bool eysgVpxiN;

			internal bool eb1JonNT6;

			internal bool eJHxmHiyG;

			internal bool eVoQPgukC;

			// Messages for the day limit, the run limit and the expiry date.
			internal string e5Punk696;

			internal string eiS6aFmame;

			internal string eY2oRX14I;
		}

		/// <summary>
		/// What the evaluation has used so far.
		/// </summary>
		private class LicenseState
		{
			// Days used, and the day they were last counted.
			internal int eyIOh3vXK;

			internal DateTime eItwkg1Ju;

			// Runs.
			internal int e74FSDka3;

			// The latest time seen.
			internal DateTime eBwdlAukO;

			/// <summary>
			/// The state encrypted with the key and IV, as Base64 text.
			/// </summary>
			internal string e21tfIA3Y(byte[] key, byte[] iv)
			{
				byte[] plain = Encoding.UTF8.GetBytes(string.Join("|", eyIOh3vXK, eItwkg1Ju.Ticks, e74FSDka3, eBwdlAukO.Ticks));
				using (Rijndael cipher = Rijndael.Create())
				using (ICryptoTransform encryptor = cipher.CreateEncryptor(key, iv))
				{
					return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
				}
			}
		}

		private partial class DateTrialWatcher
		{
			internal static DateTrialWatcher Instance;

			internal Timer Timer;

			private EvaluationSettings Settings;

			private LicenseState State;

			internal int ExpiryCount;

			internal int ElapsedCount;

			private Type AssemblyType;

			private byte[] KeyBytes;

			private byte[] IvBytes;

			public DateTrialWatcher(EvaluationSettings settings, LicenseState state, Type assemblyType, byte[] keyBytes, byte[] ivBytes)
			{
				Bootstrap.ComponentBootstrap.SLV0fFIsptsZtjvFft17();
				KeyBytes = new byte[0];
				IvBytes = new byte[0];
				Settings = settings;
				State = state;
				AssemblyType = assemblyType;
				KeyBytes = keyBytes;
				IvBytes = ivBytes;
			}

			public void ReleaseTimer()
			{
				if (Timer != null)
				{
					Timer.Dispose();
				}
				Instance = null;
			}
		}

		/// <summary>
		/// Holds the reminder timer that the watchers start beside the expiry message.
		/// </summary>
		private class ReminderTimerHost
		{
			internal static Timer en38xQlBx;

			/// <summary>
			/// The watchers end the process once the expiry message is closed, so a tick means the
			/// message was left open: the process is ended here.
			/// </summary>
			internal void eH8kKRDKR(object timerState)
			{
				try
				{
					TerminateProcess(GetCurrentProcess(), 1);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Registry base path, file path part and the placeholders of the expiry messages.
		/// </summary>
		private static class LicenseKeys
		{
			internal const string ValidateKeyName = "Software\\";

			internal const string LookupKeyName = "\\";

			internal const string SecureFlagKey = "[DAYS_USED]";

			internal const string TrialKey = "[DAYS_LIMIT]";

			internal const string HiddenFlagKey = "[DAYS_LEFT]";

			internal const string ErrorCodeKey = "[RUNS_USED]";

			internal const string LevelKey = "[RUNS_LIMIT]";

			internal const string ActivationKey = "[RUNS_LEFT]";

			internal const string ReadOnlyKey = "[EXPIRY_DATE]";

			internal const string DirtyFlagKey = "[CURRENT_DATE]";
		}
	}
}
