/*
 * Reads device subkeys under a caller-given HKEY_LOCAL_MACHINE path and publishes one WPDModel row
 * per subkey into the bound WPD collection. Subkey names containing "USBSTOR" have a description
 * and serial parsed out of the name; any other name takes the text after its last '#' as the
 * serial. Each row gets the key's last write time, shown as local time or UTC. All collection
 * changes are queued on the UI dispatcher at Background priority, so the registry walk can run off
 * the UI thread.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using USBFT.Model;

#endregion

namespace USBFT.ViewModel
{
	public class WPDViewModel : ViewModelBase
	{
		private ObservableCollection <WPDModel> wpd;

		/// <summary>
		/// The setter raises change notification so bound views switch to a replaced collection.
		/// </summary>
		public ObservableCollection <WPDModel> WPD
		{
			get
			{
				return wpd;
			}
			set
			{
				wpd = value;
				OnPropertyChanged("WPD");
			}
		}

		/// <summary>
		/// wpd is a subkey path relative to HKEY_LOCAL_MACHINE; a path containing "OLD" labels rows
		/// as coming from Windows.old.
		/// </summary>
		public void registryWPD(string wpd)
		{
			string source=string.Empty;
			
			// Queued before any Add at the same priority, so the fresh collection exists before
			// rows arrive and earlier results are dropped.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => WPD = new ObservableCollection<WPDModel>()));

			// If the path does not exist, nothing is added and the collection stays empty.
			using (var allusbctrl = Registry.LocalMachine.OpenSubKey(wpd))
			{
				if (allusbctrl != null)
				{
					foreach (var usbsubkeyname in allusbctrl.GetSubKeyNames())
					{
						// An exception for one subkey skips that subkey only; the loop continues
						// with the next.
						try
						{
							if (!usbsubkeyname.Contains("USBSTOR"))
							{
								// The last write time is read by full path, since RegistryKey does
								// not expose it.
								DateTime dtime = Reg.GetRegKeyLastWriteTime("HKEY_LOCAL_MACHINE\\" + wpd + "\\" + usbsubkeyname);
								DateTime utc=dtime.ToUniversalTime();

								// With no '#' in the name, LastIndexOf gives -1, so the whole name
								// becomes the serial.
								string serialnumber = usbsubkeyname.Substring(usbsubkeyname.LastIndexOf('#') + 1);
								if(!wpd.Contains("OLD"))
								{
									source="HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows Portable Devices";
								}
								else
								{
									source="Windows.old - HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows Portable Devices";
								}
									using (var usbkey = allusbctrl.OpenSubKey(usbsubkeyname))
									{
										if (usbkey != null)
										{											
											string friendlyname = Convert.ToString(usbkey.GetValue("FriendlyName"));
											// LocalChecked selects local time; otherwise the UTC
											// conversion is shown, both formatted with the shared
											// dateformat.
											if (ViewModel.Instance.LocalChecked)
											{
												Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
																			   new Action(
																				   () =>
																				   WPD.Add(
																					   new WPDModel
																						   {
																							   DescriptionWPD="",
																							   ConnectionDateWPD =
																								   dtime.ToString(
																									   ViewModel.Instance.dateformat),
																							   SerialWPD = serialnumber,
																							   NameWPD = friendlyname,
																							   SourceWPD=source
																						   })));
											}
											else
											{
												Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
																			   new Action(
																				   () =>
																				   WPD.Add(
																					   new WPDModel
																						   {
																							   DescriptionWPD="",
																							   ConnectionDateWPD =
																								   utc.ToString(
																									   ViewModel.Instance.dateformat),
																							   SerialWPD = serialnumber,
																							   NameWPD = friendlyname,
																							   SourceWPD=source
																						   })));
											}
										}
									}
							}

							if (usbsubkeyname.Contains("USBSTOR"))
							{
								DateTime dTime = Reg.GetRegKeyLastWriteTime("HKEY_LOCAL_MACHINE\\" + wpd + "\\" + usbsubkeyname);
								DateTime utc=dTime.ToUniversalTime();
								//Gets the description
								string desc = usbsubkeyname.Substring(usbsubkeyname.LastIndexOf("VEN") + 4);
								// For desc "AB&PROD_CD&REV_1.00#SN1&0#Y", the last '_' is at 14,
								// so Substring(0,10) gives "AB&PROD_CD", then "AB_CD", then "AB
								// CD".
								string description = Regex.Replace(desc.Substring(0, desc.LastIndexOf('_') - 4), "&PROD", "");
								string description1 = Regex.Replace(description, "_", " ");

								//Gets the Serial
								string serialnumbertrim = desc.Substring(desc.LastIndexOf('_') + 6);
								// Continuing the example, skipping 6 chars past the last '_' gives
								// "SN1&0#Y", cut at the last '&' to "SN1".
								string serialtrim1 = serialnumbertrim.Substring(0, serialnumbertrim.LastIndexOf('&'));
								if(!wpd.Contains("OLD"))
								{
									source="HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows Portable Devices";
								}
								else
								{
									source="Windows.old - HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows Portable Devices";
								}
								// This key is closed by an explicit Close call below rather than
								// by a using block.
								RegistryKey usbkey = allusbctrl.OpenSubKey(usbsubkeyname);
								if (usbkey != null)
								{
									string friendlyname = Convert.ToString(usbkey.GetValue("FriendlyName"));
									if (ViewModel.Instance.LocalChecked)
									{
										Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
																		   new Action(
																			   () =>
																			   WPD.Add(
																				   new WPDModel
																					   {
																						   DescriptionWPD=description1,
																						   ConnectionDateWPD =
																							   dTime.ToString(
																								   ViewModel.Instance.
																									   dateformat),
																						   SerialWPD = serialtrim1,
																						   NameWPD = friendlyname,
																						   SourceWPD=source
																					   })));
									}
									else
									{
										Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
																		   new Action(
																			   () =>
																			   WPD.Add(
																				   new WPDModel
																					   {
																						   DescriptionWPD=description1,
																						   ConnectionDateWPD =
																							   utc.ToString(
																								   ViewModel.Instance.
																									   dateformat),
																						   SerialWPD = serialtrim1,
																						   NameWPD = friendlyname,
																						   SourceWPD=source
																					   })));
									}
								}
								usbkey.Close();
								}
						}
						catch
						{
						}
					}
				}
			}
		}
	}
}
