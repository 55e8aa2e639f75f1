/*
 * Enforces evaluation limits for a LicenseProvider: timer-driven watchers track days of use, a run
 * count and a date deadline, and a small License type carries a key. On each tick a watcher
 * updates its counter in the shared LicenseState. It writes the state, serialized by
 * e21tfIA3Y(KeyBytes, IvBytes), to a registry subkey, to a location built from the assembly's
 * directory and to a file under CommonApplicationData, then checks its limit. Once past the limit
 * it marks the status EvaluationExpired, stops its timer, may show a message and, when eVoQPgukC
 * is set, ends the process. All Check methods share the eARShddaZG lock, and Pkcs1Rsa holds RSA
 * key parts read from XML.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading;
using ProcessMemoryAccess;

namespace Licensing
{
	internal partial class LicenseKeyProvider : LicenseProvider
	{
		/// <summary>
		/// License handed out for a trial; it only stores the licensed object and the key, and
		/// Dispose releases nothing.
		/// </summary>
		private class TrialLicense : License
		{
			private object owner;

			private string licenseKey;

			public override string LicenseKey => licenseKey;

			public TrialLicense(object licensedObject, string key)
			{
				Bootstrap.ComponentBootstrap.SLV0fFIsptsZtjvFft17();
				owner = licensedObject;
				licenseKey = key;
			}

			public override void Dispose()
			{
			}
		}

		/// <summary>
		/// Compares days of use against Settings.eTiL7ds4x on each timer tick; the static Instance
		/// lets DateTrialWatcher reach this watcher's ElapsedCount.
		/// </summary>
		private class DaysUsedWatcher
		{
			internal static DaysUsedWatcher Instance;

			internal Timer Timer;

			private EvaluationSettings Settings;

			private LicenseState State;

			/// <summary>
			/// With Settings.eSx4BfgMy set, the expiry steps run only on the tick where
			/// ElapsedCount equals this value.
			/// </summary>
			internal int ExpiryCount;

			/// <summary>
			/// Ticks counted after the limit is passed; raised both here and by DateTrialWatcher,
			/// so either watcher can bring it to ExpiryCount.
			/// </summary>
			internal int ElapsedCount;

			private Type AssemblyType;

			private byte[] KeyBytes;

			private byte[] IvBytes;

			public DaysUsedWatcher(EvaluationSettings settings, LicenseState state, Type assemblyType, byte[] keyBytes, byte[] ivBytes)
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

			/// <summary>
			/// Stops further ticks if a timer was assigned and clears Instance, so the date watcher
			/// stops raising this watcher's ElapsedCount.
			/// </summary>
			public void ReleaseTimer()
			{
				if (Timer != null)
				{
					Timer.Dispose();
				}
				Instance = null;
			}

			/// <summary>
			/// Matches the TimerCallback signature and ignores timerState; the lock is shared with
			/// the other watchers' Check methods, so their state updates never overlap.
			/// </summary>
			internal void Check(object timerState)
			{
				Monitor.Enter(eARShddaZG);
				try
				{
					int previousDays = State.eyIOh3vXK;
					// The sum differs from previousDays whenever at least one whole day separates
					// now from State.eItwkg1Ju. Because of Math.Abs, a clock moved backwards also
					// adds days: 5 days used and a stored date 3 days ahead of now gives 8.
					if (previousDays != State.eyIOh3vXK + Math.Abs(DateTime.Now.Subtract(State.eItwkg1Ju).Days))
					{
						State.eyIOh3vXK += Math.Abs(DateTime.Now.Subtract(State.eItwkg1Ju).Days);
						// The stored date becomes today's midnight, so later ticks count whole
						// days from there and the same days are not added twice.
						DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
						State.eItwkg1Ju = dateTime;
						// Stores the new day count in the settings store before it is written out
						// in three places below.
						CustomStorage.SettingsStore.eZfxpXwHd().epAbloNC1(State.eyIOh3vXK);
						try
						{
							// Each write sits in its own empty catch, so a failure in the
							// registry, beside the assembly or under CommonApplicationData does
							// not stop the others or the limit check.
							string basePath = LicenseKeys.ValidateKeyName;
							string text = ProviderName + StringResources.DecodePayloadText(35304);
							Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser;
							// When eSk71vgLH() returns true the root moves from HKCU to HKLM; the
							// same choice is repeated before each open.
							if (eSk71vgLH())
							{
								registryKey = Microsoft.Win32.Registry.LocalMachine;
							}
							// The read-only open only tests whether the subkey exists. A missing
							// subkey is created, the subkey is reopened writable, and nothing is
							// written if that open returns null.
							Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(basePath + text, writable: false);
							if (registryKey2 == null)
							{
								registryKey = Microsoft.Win32.Registry.CurrentUser;
								if (eSk71vgLH())
								{
									registryKey = Microsoft.Win32.Registry.LocalMachine;
								}
								registryKey2 = registryKey.CreateSubKey(basePath + text);
							}
							registryKey = Microsoft.Win32.Registry.CurrentUser;
							if (eSk71vgLH())
							{
								registryKey = Microsoft.Win32.Registry.LocalMachine;
							}
							registryKey2 = registryKey.OpenSubKey(basePath + text, writable: true);
							if (registryKey2 != null)
							{
								registryKey2.SetValue(StringResources.DecodePayloadText(35310), State.e21tfIA3Y(KeyBytes, IvBytes));
								registryKey2.Close();
							}
						}
						catch
						{
						}
						try
						{
							// Written only when the assembly location is non-empty and names an
							// existing file; eYkN3Jk9U receives that file's directory.
							if (StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString().Length > 0 && File.Exists(StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString()))
							{
								eYkN3Jk9U(Path.GetDirectoryName(StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString()), ProviderKey, State.e21tfIA3Y(KeyBytes, IvBytes));
							}
						}
						catch
						{
						}
						try
						{
							// FileMode.Create overwrites any earlier copy; the path is
							// CommonApplicationData followed directly by LookupKeyName and
							// ProviderKey.
							FileStream fileStream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.LookupKeyName + ProviderKey, FileMode.Create, FileAccess.ReadWrite);
							// The serialized state is stored as UTF-16 bytes.
							byte[] bytes = Encoding.Unicode.GetBytes(State.e21tfIA3Y(KeyBytes, IvBytes));
							fileStream.Write(bytes, 0, bytes.Length);
							fileStream.Close();
						}
						catch
						{
						}
					}
					// With 30 allowed days, 30 days used still returns here; 31 passes on.
					if (State.eyIOh3vXK <= Settings.eTiL7ds4x)
					{
						return;
					}
					// Also raises the date watcher's count when it exists, so both watchers see
					// the same overrun.
					if (DateTrialWatcher.Instance != null)
					{
						DateTrialWatcher.Instance.ElapsedCount++;
					}
					ElapsedCount++;
					// Continues when eSx4BfgMy is set and ElapsedCount has just reached
					// ExpiryCount, or when it is clear and the count is positive. With the flag
					// set and ExpiryCount 3, only the third tick past the limit expires the trial.
					if ((!Settings.eSx4BfgMy || ExpiryCount != ElapsedCount) && (Settings.eSx4BfgMy || ElapsedCount <= 0))
					{
						return;
					}
					try
					{
						// Marks the evaluation expired. For HDD or ExternalAssembly locations, the
						// value from ebqtnqddA() is then passed to the matching writer.
						CustomStorage.SettingsStore.eZfxpXwHd().ejMgmFBR0(IntelliLock.Licensing.LicenseStatus.EvaluationExpired);
						if (CustomStorage.SettingsStore.eZfxpXwHd().ewCr2j0sU() == IntelliLock.Licensing.LicenseLocation.HDD)
						{
							CustomStorage.SettingsStore.eZfxpXwHd().e1to8IrLL(CustomStorage.SettingsStore.eZfxpXwHd().ebqtnqddA());
						}
						if (CustomStorage.SettingsStore.eZfxpXwHd().ewCr2j0sU() == IntelliLock.Licensing.LicenseLocation.ExternalAssembly)
						{
							CustomStorage.SettingsStore.eZfxpXwHd().eBOS05gVb(CustomStorage.SettingsStore.eZfxpXwHd().ebqtnqddA());
						}
						// Disposing the timer stops further ticks, so the expiry steps do not
						// repeat every interval.
						Timer.Dispose();
						if (Settings.eysgVpxiN)
						{
							// Days left for the message, clamped at zero: a limit of 30 with 32
							// days used gives 0 rather than -2.
							int num = Settings.eTiL7ds4x - State.eyIOh3vXK;
							if (num < 0)
							{
								num = 0;
							}
							string text2 = Settings.e5Punk696;
							// The placeholders become days used, allowed days and days left.
							text2 = text2.Replace(LicenseKeys.SecureFlagKey, State.eyIOh3vXK.ToString());
							text2 = text2.Replace(LicenseKeys.TrialKey, Settings.eTiL7ds4x.ToString());
							text2 = text2.Replace(LicenseKeys.HiddenFlagKey, num.ToString());
							// When eVoQPgukC is set, a reminder timer starts (first call after 90
							// s, then every 30 s) and the main window is disabled before the
							// message is shown.
							if (Settings.eVoQPgukC)
							{
								ReminderTimerHost.en38xQlBx = new Timer(new ReminderTimerHost().eH8kKRDKR, null, 90000, 30000);
								try
								{
									EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
								}
								catch
								{
								}
							}
							ShowMessage(text2);
						}
						// Without eVoQPgukC the process keeps running after the message.
						if (!Settings.eVoQPgukC)
						{
							return;
						}
						try
						{
							// Ends this process with exit code 1; any exception from the call is
							// swallowed.
							TerminateProcess(GetCurrentProcess(), 1);
						}
						catch
						{
						}
						return;
					}
					catch
					{
						// Any exception in the expiry steps ends Check quietly, and finally still
						// releases the lock.
						return;
					}
				}
				finally
				{
					Monitor.Exit(eARShddaZG);
				}
			}
		}

		/// <summary>
		/// Counts runs: each tick adds one to State.e74FSDka3, and the trial expires once the count
		/// reaches Settings.eEYsLKU6C, with no ElapsedCount gating.
		/// </summary>
		private class RunCountWatcher
		{
			internal static RunCountWatcher Instance;

			internal Timer Timer;

			private EvaluationSettings Settings;

			private LicenseState State;

			private Type AssemblyType;

			private byte[] KeyBytes;

			private byte[] IvBytes;

			public void ReleaseTimer()
			{
				if (Timer != null)
				{
					Timer.Dispose();
				}
				Instance = null;
			}

			public RunCountWatcher(EvaluationSettings settings, LicenseState state, Type assemblyType, byte[] keyBytes, byte[] ivBytes)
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

			internal void Check(object timerState)
			{
				Monitor.Enter(eARShddaZG);
				try
				{
					// Incremented on every tick before any check, then stored.
					State.e74FSDka3++;
					CustomStorage.SettingsStore.eZfxpXwHd().efZKIvjf3(State.e74FSDka3);
					try
					{
						string basePath = LicenseKeys.ValidateKeyName;
						// The registry, assembly-directory and CommonApplicationData writes follow
						// DaysUsedWatcher and differ only in the value names passed to
						// DecodePayloadText.
						string text = ProviderName + StringResources.DecodePayloadText(35316);
						Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser;
						if (eSk71vgLH())
						{
							registryKey = Microsoft.Win32.Registry.LocalMachine;
						}
						Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(basePath + text, writable: false);
						if (registryKey2 == null)
						{
							registryKey = Microsoft.Win32.Registry.CurrentUser;
							if (eSk71vgLH())
							{
								registryKey = Microsoft.Win32.Registry.LocalMachine;
							}
							registryKey2 = registryKey.CreateSubKey(basePath + text);
						}
						registryKey = Microsoft.Win32.Registry.CurrentUser;
						if (eSk71vgLH())
						{
							registryKey = Microsoft.Win32.Registry.LocalMachine;
						}
						registryKey2 = registryKey.OpenSubKey(basePath + text, writable: true);
						if (registryKey2 != null)
						{
							registryKey2.SetValue(StringResources.DecodePayloadText(35322), State.e21tfIA3Y(KeyBytes, IvBytes));
							registryKey2.Close();
						}
					}
					catch
					{
					}
					try
					{
						if (StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString().Length > 0 && File.Exists(StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString()))
						{
							eYkN3Jk9U(Path.GetDirectoryName(StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString()), ProviderKey, State.e21tfIA3Y(KeyBytes, IvBytes));
						}
					}
					catch
					{
					}
					try
					{
						FileStream fileStream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.LookupKeyName + ProviderKey, FileMode.Create, FileAccess.ReadWrite);
						byte[] bytes = Encoding.Unicode.GetBytes(State.e21tfIA3Y(KeyBytes, IvBytes));
						fileStream.Write(bytes, 0, bytes.Length);
						fileStream.Close();
					}
					catch
					{
					}
					// With a limit of 10, counts 1 to 9 return here and count 10 expires the
					// evaluation.
					if (State.e74FSDka3 < Settings.eEYsLKU6C)
					{
						return;
					}
					// These expiry steps have no surrounding catch, so an exception leaves Check
					// after finally releases the lock.
					CustomStorage.SettingsStore.eZfxpXwHd().ejMgmFBR0(IntelliLock.Licensing.LicenseStatus.EvaluationExpired);
					if (CustomStorage.SettingsStore.eZfxpXwHd().ewCr2j0sU() == IntelliLock.Licensing.LicenseLocation.HDD)
					{
						CustomStorage.SettingsStore.eZfxpXwHd().e1to8IrLL(CustomStorage.SettingsStore.eZfxpXwHd().ebqtnqddA());
					}
					if (CustomStorage.SettingsStore.eZfxpXwHd().ewCr2j0sU() == IntelliLock.Licensing.LicenseLocation.ExternalAssembly)
					{
						CustomStorage.SettingsStore.eZfxpXwHd().eBOS05gVb(CustomStorage.SettingsStore.eZfxpXwHd().ebqtnqddA());
					}
					Timer.Dispose();
					if (Settings.eb1JonNT6)
					{
						// Runs left, clamped at zero; a count of 10 against a limit of 10 gives 0.
						int num = Settings.eEYsLKU6C - State.e74FSDka3;
						if (num < 0)
						{
							num = 0;
						}
						string text2 = Settings.eiS6aFmame;
						// The placeholders become the run count, the limit and runs left.
						text2 = text2.Replace(LicenseKeys.ErrorCodeKey, State.e74FSDka3.ToString());
						text2 = text2.Replace(LicenseKeys.LevelKey, Settings.eEYsLKU6C.ToString());
						text2 = text2.Replace(LicenseKeys.ActivationKey, num.ToString());
						if (Settings.eVoQPgukC)
						{
							ReminderTimerHost.en38xQlBx = new Timer(new ReminderTimerHost().eH8kKRDKR, null, 90000, 30000);
							try
							{
								EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
							}
							catch
							{
							}
						}
						ShowMessage(text2);
					}
					if (!Settings.eVoQPgukC)
					{
						return;
					}
					try
					{
						TerminateProcess(GetCurrentProcess(), 1);
					}
					catch
					{
					}
				}
				finally
				{
					Monitor.Exit(eARShddaZG);
				}
			}
		}

		private partial class DateTrialWatcher
		{
			/// <summary>
			/// Keeps the latest time seen in State.eBwdlAukO and expires the trial once that time
			/// reaches Settings.epvW8S1wR.
			/// </summary>
			internal void Check(object timerState)
			{
				Monitor.Enter(eARShddaZG);
				try
				{
					// The stored time only moves forward. If the clock is set back before it,
					// nothing is updated or written.
					if (DateTime.Compare(DateTime.Now, State.eBwdlAukO) >= 0)
					{
						State.eBwdlAukO = DateTime.Now;
						try
						{
							string basePath = LicenseKeys.ValidateKeyName;
							string text = ProviderName + StringResources.DecodePayloadText(35292);
							Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser;
							if (eSk71vgLH())
							{
								registryKey = Microsoft.Win32.Registry.LocalMachine;
							}
							Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(basePath + text, writable: false);
							if (registryKey2 == null)
							{
								registryKey = Microsoft.Win32.Registry.CurrentUser;
								if (eSk71vgLH())
								{
									registryKey = Microsoft.Win32.Registry.LocalMachine;
								}
								registryKey2 = registryKey.CreateSubKey(basePath + text);
							}
							registryKey = Microsoft.Win32.Registry.CurrentUser;
							if (eSk71vgLH())
							{
								registryKey = Microsoft.Win32.Registry.LocalMachine;
							}
							registryKey2 = registryKey.OpenSubKey(basePath + text, writable: true);
							if (registryKey2 != null)
							{
								registryKey2.SetValue(StringResources.DecodePayloadText(35298), State.e21tfIA3Y(KeyBytes, IvBytes));
								registryKey2.Close();
							}
						}
						catch
						{
						}
						try
						{
							if (StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString().Length > 0 && File.Exists(StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString()))
							{
								eYkN3Jk9U(Path.GetDirectoryName(StringResources.GetAssemblyLocation(AssemblyType.Assembly).ToString()), ProviderKey, State.e21tfIA3Y(KeyBytes, IvBytes));
							}
						}
						catch
						{
						}
						try
						{
							FileStream fileStream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LicenseKeys.LookupKeyName + ProviderKey, FileMode.Create, FileAccess.ReadWrite);
							byte[] bytes = Encoding.Unicode.GetBytes(State.e21tfIA3Y(KeyBytes, IvBytes));
							fileStream.Write(bytes, 0, bytes.Length);
							fileStream.Close();
						}
						catch
						{
						}
					}
					// Compares the stored time, not DateTime.Now, so a deadline once reached stays
					// reached even after the clock is turned back.
					if (State.eBwdlAukO < Settings.epvW8S1wR)
					{
						return;
					}
					// Mirrors DaysUsedWatcher: each watcher raises the other's ElapsedCount, and
					// both use the same eSx4BfgMy gating.
					if (DaysUsedWatcher.Instance != null)
					{
						DaysUsedWatcher.Instance.ElapsedCount++;
					}
					ElapsedCount++;
					if ((!Settings.eSx4BfgMy || ExpiryCount != ElapsedCount) && (Settings.eSx4BfgMy || ElapsedCount <= 0))
					{
						return;
					}
					try
					{
						CustomStorage.SettingsStore.eZfxpXwHd().ejMgmFBR0(IntelliLock.Licensing.LicenseStatus.EvaluationExpired);
						if (CustomStorage.SettingsStore.eZfxpXwHd().ewCr2j0sU() == IntelliLock.Licensing.LicenseLocation.HDD)
						{
							CustomStorage.SettingsStore.eZfxpXwHd().e1to8IrLL(CustomStorage.SettingsStore.eZfxpXwHd().ebqtnqddA());
						}
						if (CustomStorage.SettingsStore.eZfxpXwHd().ewCr2j0sU() == IntelliLock.Licensing.LicenseLocation.ExternalAssembly)
						{
							CustomStorage.SettingsStore.eZfxpXwHd().eBOS05gVb(CustomStorage.SettingsStore.eZfxpXwHd().ebqtnqddA());
						}
						Timer.Dispose();
						if (Settings.eJHxmHiyG)
						{
							string text2 = Settings.eY2oRX14I;
							// The placeholders become the deadline and the current time, both
							// formatted with the current culture.
							text2 = text2.Replace(LicenseKeys.ReadOnlyKey, Settings.epvW8S1wR.ToString());
							text2 = text2.Replace(LicenseKeys.DirtyFlagKey, DateTime.Now.ToString());
							if (Settings.eVoQPgukC)
							{
								ReminderTimerHost.en38xQlBx = new Timer(new ReminderTimerHost().eH8kKRDKR, null, 90000, 30000);
								try
								{
									EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
								}
								catch
								{
								}
							}
							ShowMessage(text2);
						}
						if (!Settings.eVoQPgukC)
						{
							return;
						}
						try
						{
							TerminateProcess(GetCurrentProcess(), 1);
						}
						catch
						{
						}
						return;
					}
					catch
					{
						return;
					}
				}
				finally
				{
					Monitor.Exit(eARShddaZG);
				}
			}
		}

		/// <summary>
		/// The attribute makes LicenseManager use LicenseKeyProvider for this class.
		/// </summary>
		[LicenseProvider(typeof(LicenseKeyProvider))]
		private class LicenseValidatorProxy
		{
			private void ValidateLicense()
			{
				// Validates the type resolved from the handle token through TypeHandleResolver;
				// LicenseManager.Validate throws LicenseException when no valid license is
				// granted.
				LicenseManager.Validate(Type.GetTypeFromHandle(TypeHandleSource.TypeHandleResolver.e53w34m968awCm9P85taUZe(33554512)));
			}

			public LicenseValidatorProxy()
			{
				Bootstrap.ComponentBootstrap.SLV0fFIsptsZtjvFft17();
			}
		}

		internal partial class Pkcs1Rsa : RSA
		{
			private const int PrivateKeyVersion = 1;

			private const int MultiPrimeKeyVersion = 2;

			private static byte[] Md5Prefix;

			private static byte[] Sha1Prefix;

			/// <summary>
			/// Key length in bytes: 256 by default, otherwise keySize / 8, so 1024 bits gives 128.
			/// </summary>
			private int keySizeBytes;

			/// <summary>
			/// Any key part missing from the XML stays null after FromXmlString.
			/// </summary>
			private BigUnsigned modulus;

			private BigUnsigned exponent;

			private BigUnsigned primeP;

			private BigUnsigned primeQ;

			private BigUnsigned exponentP;

			private BigUnsigned exponentQ;

			private BigUnsigned crtCoefficient;

			private BigUnsigned privateExponent;

			public Pkcs1Rsa()
			{
				Bootstrap.ComponentBootstrap.SLV0fFIsptsZtjvFft17();
				keySizeBytes = 256;
			}

			public Pkcs1Rsa(int keySize)
			{
				Bootstrap.ComponentBootstrap.SLV0fFIsptsZtjvFft17();
				keySizeBytes = keySize / 8;
			}

			public override void FromXmlString(string xmlString)
			{
				StringReader reader = new StringReader(xmlString);
				System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(reader);
				// A null XmlResolver keeps the reader from fetching external resources.
				xmlTextReader.XmlResolver = null;
				privateExponent = null;
				// All parts are cleared first so values from an earlier key never mix with the new
				// one.
				modulus = exponent = primeP = primeQ = exponentP = exponentQ = crtCoefficient = null;
				while (true)
				{
					switch (xmlTextReader.MoveToContent())
					{
					// None means the input is exhausted; this break leaves the switch, and the
					// break after the switch leaves the loop.
					case System.Xml.XmlNodeType.None:
						break;
					case System.Xml.XmlNodeType.Element:
					{
						string name = xmlTextReader.Name;
						// The && chain stops at the first TryReadXmlValue that returns true for
						// this element name; the eight names come from
						// StringResources.DecodePayloadText.
						if (!TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35328), ref modulus) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35346), ref exponent) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35366), ref primeP) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35372), ref primeQ) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35378), ref exponentP) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35386), ref exponentQ) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35394), ref crtCoefficient) && !TryReadXmlValue(xmlTextReader, name, StringResources.DecodePayloadText(35414), ref privateExponent))
						{
							// An element that matches no name has its text content read and
							// discarded.
							xmlTextReader.ReadString();
						}
						continue;
					}
					case System.Xml.XmlNodeType.EndElement:
						// Consumes the closing tag so the next MoveToContent sees the following
						// node.
						xmlTextReader.ReadEndElement();
						continue;
					default:
						// Any other node type here, such as loose text, rejects the input.
						throw new ArgumentException();
					}
					break;
				}
			}
		}
	}
}
