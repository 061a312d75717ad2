/*
 * Stores display profiles for the current user in the registry. SetRoot must run first: it creates
 * the root key and its Items child, and every other method works under Items. Each profile is a
 * subkey of Items holding its flags as 0/1 DWORDs, a Name string and an optional Generator
 * multi-string. It also holds numbered subkeys Path0, Path1 and onward, each with Source, Target
 * and TargetDevice children. Named multi-string lists and a Generated flag sit as values on Items
 * itself. Every public method reports failure by returning false and catches any exception raised
 * inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Win32;

using Solvimex.Display.Type;

namespace Solvimex.Display.Storage.RegistryKeyDB
{
	partial class StorageRegistryKey : IDisplayStorage
	{
		/// <summary>
		/// Path of the Items key relative to HKEY_CURRENT_USER; it stays null until SetRoot runs.
		/// </summary>
		private String rootKeyName;
		public virtual void SetRoot(String root)
		{
			// CreateSubKey opens the key if it already exists, so calling SetRoot again keeps any
			// stored profiles.
			RegistryKey mainkey = Registry.CurrentUser.CreateSubKey(root);
			rootKeyName = root + "\\" + "Items";
			RegistryKey itemskey = Registry.CurrentUser.CreateSubKey(rootKeyName);
			itemskey.Close();
			mainkey.Close();
		}

		/// <summary>
		/// Fills pathinfo from one PathN key. A missing value falls back to what pathinfo already
		/// holds, so the caller's initial object supplies the defaults. Returns false when key or
		/// any of its Source, Target or TargetDevice children is missing; fields set before that
		/// point stay changed.
		/// </summary>
		private bool ReadPathInfo(RegistryKey key, ref DisplayPathInfo pathinfo)
		{
			RegistryKey subkey;
			bool hr = false;

			try
			{
				if (key == null)
				{
					throw (new Exception("Cannot Open Registry"));
				}

					pathinfo.AdapterDevicePath = (String)key.GetValue("AdapterDevicePath", "");
					// DWORD values come back boxed as int, hence the cast to int before each enum
					// or UInt32 conversion.
					pathinfo.OutputConnector = (OutputTechnology)(int)key.GetValue("OutputConnector", (int)pathinfo.OutputConnector);
					// When no alias is stored, the alias defaults to the connector value just
					// read.
					pathinfo.OutputConnectorAlias = (OutputTechnology)(int)key.GetValue("OutputConnectorAlias", (int)pathinfo.OutputConnector);
					pathinfo.OutputConnectorDisplayName = (String)key.GetValue("OutputConnectorDisplayName", "");
					pathinfo.IsUseOutputConnectorAlias = (((Int32)(key.GetValue("IsOutputConnectorAlias", (Int32)0)) == 0) ? false : true);

					pathinfo.Rotation = (Rotation)(int)key.GetValue("Rotation", (int)pathinfo.Rotation);
					pathinfo.Scaling = (ScalingType)(int)key.GetValue("Scaling", (int)pathinfo.Scaling);
					pathinfo.ScanLineOrdering = (ScanlineOrdering)(int)key.GetValue("ScanLineOrdering", (int)pathinfo.ScanLineOrdering);
					pathinfo.RefreshRate = new Rational((UInt32)(int)key.GetValue("RefreshRateN", (int)pathinfo.RefreshRate.Numerator), (UInt32)(int)key.GetValue("RefreshRateD", (int)pathinfo.RefreshRate.Denominator));

					pathinfo.SourceID = (UInt32)(int)key.GetValue("SourceID", (int)pathinfo.SourceID);
					pathinfo.TargetID = (UInt32)(int)key.GetValue("TargetID", (int)pathinfo.TargetID);

					subkey = key.OpenSubKey("Source", false);
					if (subkey == null)
					{
						throw (new Exception("Cannot Open Registry"));
					}

						PointL grid = new PointL((int)subkey.GetValue("GridX", (int)pathinfo.SourceMode.Grid.X), (int)subkey.GetValue("GridY", (int)pathinfo.SourceMode.Grid.Y));
						PointL pos = new PointL((int)subkey.GetValue("PosX", (int)pathinfo.SourceMode.Position.X), (int)subkey.GetValue("PosY", (int)pathinfo.SourceMode.Position.Y));
						pathinfo.SourceMode = new SourceModeInfo((UInt32)(int)subkey.GetValue("Width", (int)pathinfo.SourceMode.Width), (UInt32)(int)subkey.GetValue("Height", (int)pathinfo.SourceMode.Height), (ColorFormat)subkey.GetValue("PixelFormat", (int)pathinfo.SourceMode.PixelFormat), pos, grid);
						subkey.Close();

					subkey = key.OpenSubKey("Target", false);
					if (subkey == null)
					{
						throw (new Exception("Cannot Open Registry"));
					}

						Region2D total = new Region2D((UInt32)(int)subkey.GetValue("TotalSizeX", (int)pathinfo.TargetMode.TotalSize.X), (UInt32)(int)subkey.GetValue("TotalSizeY", (int)pathinfo.TargetMode.TotalSize.Y));
						Region2D active = new Region2D((UInt32)(int)subkey.GetValue("ActiveSizeX", (int)pathinfo.TargetMode.ActiveSize.X), (UInt32)(int)subkey.GetValue("ActiveSizeY", (int)pathinfo.TargetMode.ActiveSize.Y));
						Rational hsync = new Rational((UInt32)(int)subkey.GetValue("vSyncFreqN", (int)pathinfo.TargetMode.vSyncFreq.Numerator), (UInt32)(int)subkey.GetValue("vSyncFreqD", (int)pathinfo.TargetMode.vSyncFreq.Denominator));
						Rational vsync = new Rational((UInt32)(int)subkey.GetValue("hSyncFreqN", (int)pathinfo.TargetMode.hSyncFreq.Numerator), (UInt32)(int)subkey.GetValue("hSyncFreqD", (int)pathinfo.TargetMode.hSyncFreq.Denominator));
						// PixelRate is cast straight to Int64, so it must be stored as a QWORD.
						pathinfo.TargetMode = new TargetModeInfo((Int64)subkey.GetValue("PixelRate", pathinfo.TargetMode.PixelRate), vsync, hsync, active, total, (UInt32)(int)subkey.GetValue("VideoStandard", (int)pathinfo.TargetMode.VideoStandard), (ScanlineOrdering)(int)subkey.GetValue("ScanLineOrdering", (int)pathinfo.TargetMode.ScanLineOrdering));
						subkey.Close();

					subkey = key.OpenSubKey("TargetDevice", false);
					if (subkey == null)
					{
						throw (new Exception("Cannot Open Registry"));
					}

						// The two device name strings have no default and become null when absent.
						pathinfo.TargetDevice = new TargetDeviceName((OutputTechnology)(int)subkey.GetValue("OutputType", (int)pathinfo.TargetDevice.OutputType), (UInt32)(int)subkey.GetValue("EdidManufactureId", (int)pathinfo.TargetDevice.EdidManufactureId), (UInt32)(int)subkey.GetValue("EdidProductCodeId", (int)pathinfo.TargetDevice.EdidProductCodeId), (String)subkey.GetValue("MonitorFriendlyDeviceName"), (String)subkey.GetValue("MonitorDevicePath"));
						subkey.Close();
				hr = true;
			}
			catch (Exception ex)
			{
				hr = false;
			}
			finally
			{
			}

			return hr;
		}

		/// <summary>
		/// Appends the subkey names under Items to items without clearing the list first; returns
		/// false when Items does not exist.
		/// </summary>
		public virtual bool ListupItems(ref List<String> items)
		{
			if (rootKeyName.Length <= 0)
			{
				return false;
			}

			RegistryKey subkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
			if (subkey != null)
			{
				String[] keys = subkey.GetSubKeyNames();
				for (int i = 0; i < keys.Length; i++)
				{
					items.Add(keys[i]);
				}
				subkey.Close();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Loads a profile's Name, Generator, topology and flags, then its paths. Every flag value
		/// must exist, because unboxing a missing value to Int32 throws and the method then returns
		/// false.
		/// </summary>
		public virtual bool ReadItem(String key, ref DisplayItem item)
		{
			RegistryKey rkey = null; RegistryKey skey = null; RegistryKey pkey = null;

			int i;

			if (key != null && key.Length > 0)
			{

				bool hr = false;

				try
				{
					rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
					skey = rkey.OpenSubKey(key, true);

					if (rkey != null && skey != null)
					{
						item.Key = key;
						item.Name = (String)skey.GetValue("Name");
						item.Generator = (String[])skey.GetValue("Generator");
						item.TopologyId = (Topology)(int)skey.GetValue("TopologyId");
						item.IsSourceResolution = (((Int32)(skey.GetValue("SourceResolution")) == 0) ? false : true);
						item.IsTargetMonitor = (((Int32)(skey.GetValue("TargetMonitor")) == 0) ? false : true);
						item.IsLargeDesktop = (((Int32)(skey.GetValue("LargeDesktop")) == 0) ? false : true);
						item.IsUseNativeMethod = (((Int32)(skey.GetValue("UseNativeMethod")) == 0) ? false : true);
						item.IsShown = (((Int32)(skey.GetValue("Shown")) == 0) ? false : true);
						item.IsSelectable = (((Int32)(skey.GetValue("Selectable")) == 0) ? false : true);
						item.IsSelected = (((Int32)(skey.GetValue("Selected")) == 0) ? false : true);
						item.IsSticky = (((Int32)(skey.GetValue("Sticky")) == 0) ? false : true);
						item.IsFavorite = (((Int32)(skey.GetValue("Favorite")) == 0) ? false : true);

						item.Clear();

						// Reads Path0, Path1 and onward, at most 128, and stops at the first
						// missing number: with Path0, Path1 and Path3 stored, only two paths load.
						// A path that fails ReadPathInfo is skipped, but later ones are still
						// read.
						for (i = 0; i < 128; i++)
						{
							pkey = skey.OpenSubKey("Path" + i, false);
							if (pkey == null)
							{
								break;
							}

								DisplayPathInfo pathinfo = new DisplayPathInfo();
								if (ReadPathInfo(pkey, ref pathinfo))
								{
									item.Add(pathinfo);
								}
							pkey.Close();
						}

						hr = true;
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					if (skey != null)
					{
						skey.Close();
					}
					if (rkey != null)
					{
						rkey.Close();
					}
				}

				return hr;
			}

			return false;
		}

	/// <summary>
	/// Replaces a profile as a whole. If a step fails after the delete, the old profile is already
	/// gone and the new one is only partly written, and the method returns false.
	/// </summary>
	public virtual bool WriteItem(String key, DisplayItem item)
		{
			RegistryKey rkey = null; RegistryKey skey = null; RegistryKey pkey = null;

			int i;

			if (key != null && key.Length > 0)
			{
				bool hr = false;

				try
				{
					// Deleting first removes PathN subkeys left by a longer earlier profile.
					// Without it, rewriting a three-path profile with two paths would leave Path2
					// behind for ReadItem to load. For a new key the false result is ignored.
					DeleteItem(key);

					// Create
					rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
					skey = rkey.CreateSubKey(key);

					if (rkey != null && skey != null)
					{
						skey.SetValue("Name", item.Name, RegistryValueKind.String);
						// Generator is written only when set, so a profile saved without it has no
						// Generator value.
						if (item.Generator != null)
						{
							skey.SetValue("Generator", item.Generator, RegistryValueKind.MultiString);
						}
						skey.SetValue("TopologyId", (int)item.TopologyId, RegistryValueKind.DWord);
						skey.SetValue("SourceResolution", ((item.IsSourceResolution == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("TargetMonitor", ((item.IsTargetMonitor == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("LargeDesktop", ((item.IsLargeDesktop == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("UseNativeMethod", ((item.IsUseNativeMethod == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("Shown", ((item.IsShown == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("Selectable", ((item.IsSelectable == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("Selected", ((item.IsSelected == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("Sticky", ((item.IsSticky == false) ? 0 : 1), RegistryValueKind.DWord);
						skey.SetValue("Favorite", ((item.IsFavorite == false) ? 0 : 1), RegistryValueKind.DWord);

						// Numbers the paths from 0 with no gaps, which matches ReadItem stopping
						// at the first missing number.
						for (i = 0; i < item.Count; i++)
						{
							DisplayPathInfo pathinfo = item[i];
							pkey = skey.CreateSubKey("Path" + i);
							if (pkey == null)
							{
								throw (new Exception("Cannot Write Registry Key=" + key));
							}
							WritePathInfo(pkey, pathinfo);
							pkey.Close();
						}

						hr = true;
					}
					else
					{
						throw (new Exception("Cannot Open Registry Key=" + key));
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					if (skey != null)
					{
						skey.Close();
					}
					if (rkey != null)
					{
						rkey.Close();
					}
				}

				return hr;
			}

			return false;
		}

		/// <summary>
		/// Appends the strings of a named value on Items to orders. Only a multi-string value is
		/// accepted; any other kind returns false and leaves orders as it was.
		/// </summary>
		public virtual bool ReadKeys(string key, ref List<String> orders)
		{
			RegistryKey rkey = null;
			bool hr = false;

			try
			{
				rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
				if (rkey != null)
				{
					if (rkey.GetValueKind(key) == RegistryValueKind.MultiString)
					{
						orders.AddRange((String[])rkey.GetValue(key));
						rkey.Close();
						hr = true;
					}
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (rkey != null)
				{
					rkey.Close();
				}
			}

			return hr;
		}

		/// <summary>
		/// Overwrites the named value with the whole list, so an empty list stores an empty
		/// multi-string.
		/// </summary>
		public virtual bool WriteKeys(string key, List<String> orders)
		{
			RegistryKey rkey = null;
			bool hr = false;

			try
			{
				rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				if (rkey != null)
				{
					rkey.SetValue(key, orders.ToArray(), RegistryValueKind.MultiString);
					rkey.Close();
					hr = true;
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (rkey != null)
				{
					rkey.Close();
				}
			}

			return hr;
		}

		/// <summary>
		/// Removes a profile together with all its PathN subkeys. The subkey is opened only to test
		/// that it exists, so a profile that is not there gives false.
		/// </summary>
		public virtual bool DeleteItem(string key)
		{
			RegistryKey rkey = null;

			if (key != null && key.Length > 0)
			{

				bool hr = false;

				try
				{
					rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
					if (rkey != null)
					{
						RegistryKey skey = rkey.OpenSubKey(key, true);
						if (skey != null)
						{
							skey.Close();
							rkey.DeleteSubKeyTree(key);
							rkey.Close();
							hr = true;
						}
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					if (rkey != null)
					{
						rkey.Close();
					}
				}

				return hr;
			}

			return false;
		}

		/// <summary>
		/// Changes only the stored Name. The subkey name stays the same, so the profile is still
		/// found under its original key.
		/// </summary>
		public virtual bool RenameItem(string key, string name)
		{
			RegistryKey rkey = null, skey = null;

			if (key != null && key.Length > 0)
			{
				bool hr = false;

				try
				{
					rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
					skey = rkey.OpenSubKey(key, true);
					if (rkey != null && skey != null)
					{
						skey.SetValue("Name", name, RegistryValueKind.String);
						hr = true;
					}
					else
					{
						throw (new Exception("Cannot Open Registry Key=" + key));
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					if (skey != null)
					{
						skey.Close();
					}
					if (rkey != null)
					{
						rkey.Close();
					}
				}

				return hr;
			}

			return false;
		}

		/// <summary>
		/// A missing Generated value reads as false and the call still succeeds. If Items cannot be
		/// opened, the call fails and b keeps its value.
		/// </summary>
		public virtual bool IsGenerated(ref bool b)
		{
			RegistryKey rkey = null;
			bool hr = false;

			try
			{
				rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
				b = (((int)rkey.GetValue("Generated", (int)0)) == 0 ? false : true);
				hr = true;
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (rkey != null)
				{
					rkey.Close();
				}
			}

			return hr;
		}

		public virtual bool SetGenerated(bool b)
		{
			RegistryKey rkey = null;
			bool hr = false;

			try
			{
				rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				// An int stored without a value kind is written as a DWORD, which IsGenerated
				// reads back as int.
				rkey.SetValue("Generated", (int)(b == false ? 0 : 1));
				hr = true;
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (rkey != null)
				{
					rkey.Close();
				}
			}

			return hr;
		}

		/// <summary>
		/// Deletes every profile subkey but keeps the values on Items, so lists written by
		/// WriteKeys and the Generated flag survive.
		/// </summary>
		public virtual bool ClearItems()
		{
			RegistryKey rkey = null;
			bool hr = false;

			try
			{
				rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
				if (rkey != null)
				{
					String[] subkeys = rkey.GetSubKeyNames();
					for (int i = 0; i < subkeys.Length; i++)
					{
						String subkey = subkeys[i];
						rkey.DeleteSubKeyTree(subkey);
					}
					rkey.Close();
					hr = true;
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (rkey != null)
				{
					rkey.Close();
				}
			}

			return hr;
		}
	}
}
