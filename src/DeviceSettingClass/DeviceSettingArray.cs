/*
 * Holds a list of device settings, each a name, an abbreviation file name and an address string,
 * and finds them by name or index. Address strings of the form host:port are split into host and
 * port, and per-device timestamps throttle sync attempts and syncs. ReadSettingsXML clears the
 * list and rebuilds it from the layout WriteSettingsXML produces, so both must keep the same Name,
 * AbbrevFile, IPAddress child order.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Xml;
using System.Net.Sockets;


namespace DeviceSettingClass
{
	class DeviceSettingArray : ArrayList
	{
		public DeviceSettingArray()
		{
		}
		public void AddDevice( string name, string abbrev, string ipAddress )
		{
			this.Add( new DeviceSetting( name, abbrev, ipAddress ) );
		}
		
		public DeviceSetting GetDevice( int index )
		{
			return (DeviceSetting)this[ index ];
		}

		/// <summary>
		/// Scans the whole list without stopping, so with duplicate names the last match wins;
		/// returns null when none match.
		/// </summary>
		public DeviceSetting FindDevice( string name )
		{
			DeviceSetting foundDevice = null;
			foreach( DeviceSetting deviceSetting in this )
				if( deviceSetting.name == name )
					foundDevice = deviceSetting;
			return foundDevice;
		}

		/// <summary>
		/// Returns an empty string rather than null when no device has that name.
		/// </summary>
		public string FindAbbrev( string name )
		{
			DeviceSetting foundDevice = FindDevice( name );
			if( foundDevice != null )
				return foundDevice.personalAbbrevFileName;
			else
				return "";
		}

		public bool HaveIPAddresses()
		{
			bool result = false;
			foreach( DeviceSetting deviceSetting in this )
				if( deviceSetting.IPAddress.Trim() != "" )
					result = true;
			return result;
		}

		public string GetJustAddress( int index )
		{
			string address = this.GetDevice( index ).IPAddress;
			if( address.Length > 6 && address.Contains( ":" ) )
				return address.Substring( 0, address.LastIndexOf( ":" ) );
			return "";
		}

		public int GetPort( int index )
		{
			string address = this.GetDevice( index ).IPAddress;
			if( address.Length > 6 && address.Contains( ":" ) )
			{
				string portString = address.Substring( address.IndexOf( ":" ) + 1, address.Length - ( address.IndexOf( ":" ) + 1 ) );
				return Convert.ToInt32( portString );
			}
			return 0;
		}

		public void AttemptedSync( int index )
		{
			GetDevice( index ).lastAttempt = DateTime.Now;
		}

		/// <summary>
		/// A lastAttempt of DateTime.MaxValue counts as never attempted; otherwise the cast
		/// truncates to whole seconds, so an attempt 11 seconds ago passes and one 10.9 seconds ago
		/// does not.
		/// </summary>
		public bool EnoughTimeSinceAttempt( int index )
		{
			if( GetDevice( index ).lastAttempt == DateTime.MaxValue )
				return true;
			else
			{
				long howLong = (long)DateTime.Now.Subtract( GetDevice( index ).lastAttempt ).TotalSeconds;
				return ( howLong > 10 );
			}
		}

		public void Synced( int index )
		{
			GetDevice( index ).lastSync = DateTime.Now;
		}

		/// <summary>
		/// Same rule as EnoughTimeSinceAttempt, but against lastSync with a gap of more than 30
		/// seconds.
		/// </summary>
		public bool EnoughTimeSinceSync( int index )
		{
			if( GetDevice( index ).lastSync == DateTime.MaxValue )
				return true;
			else
			{
				long howLong = (long)DateTime.Now.Subtract( GetDevice( index ).lastSync ).TotalSeconds;
				return ( howLong > 30 );
			}
		}

		public void ReadSettingsXML( string path )
		{
			if( File.Exists( path ) )
			{
				Clear();
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load( path );
				// Index 1 skips the XML declaration that WriteSettingsXML writes first, reaching
				// the DeviceSettings root.
				XmlNode allDeviceSettings = doc.ChildNodes[ 1 ];
				foreach( XmlNode deviceSetting in allDeviceSettings )
				{
					// Children are read by position rather than by name, and the Device ID
					// attribute is ignored.
					XmlElement innerNode = (XmlElement)deviceSetting.ChildNodes[ 0 ];
					string deviceSettingName = innerNode.InnerText;
					innerNode = (XmlElement)deviceSetting.ChildNodes[ 1 ];
					string abbrev = innerNode.InnerText;
					innerNode = (XmlElement)deviceSetting.ChildNodes[ 2 ];
					string ipAddress = innerNode.InnerText;
					this.AddDevice( deviceSettingName, abbrev, ipAddress );
				}
				doc = null;
			}
		}

		public void WriteSettingsXML( string xmlPath )
		{
			XmlDocument xdoc = new XmlDocument();

			// Add the XML Declaration node.
			XmlDeclaration dec = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
			// Use InsertBefore so declaration at top of XML
			XmlElement root = xdoc.CreateElement( "DeviceSettings" ); 
			// The root is not appended yet, so DocumentElement is null here and the declaration
			// becomes the first node.
			xdoc.InsertBefore(dec, xdoc.DocumentElement);
			// Create the root element.
			xdoc.AppendChild(root);

			foreach( DeviceSetting deviceSetting in this )
			{
				DeviceSetting _deviceSetting = deviceSetting;
				// Create nodes.

				XmlElement innerNode = xdoc.CreateElement("Device");
				innerNode.SetAttribute("ID", _deviceSetting.name);
				xdoc.DocumentElement.AppendChild( innerNode );

				XmlElement innerElement1 = xdoc.CreateElement("Name");
				XmlElement innerElement2 = xdoc.CreateElement("AbbrevFile");
				XmlElement innerElement3 = xdoc.CreateElement("IPAddress");

				XmlText text1 = xdoc.CreateTextNode(_deviceSetting.name);
				XmlText text2 = xdoc.CreateTextNode(_deviceSetting.personalAbbrevFileName);
				XmlText text3 = xdoc.CreateTextNode(_deviceSetting.IPAddress);

				innerNode.AppendChild( innerElement1 );
				innerNode.AppendChild( innerElement2 );
				innerNode.AppendChild( innerElement3 );

				innerElement1.AppendChild( text1 );
				innerElement2.AppendChild( text2 );
				innerElement3.AppendChild( text3 );
			}

			using( StreamWriter sw = new StreamWriter( xmlPath ) )
				xdoc.Save( sw );
		}
	}
}
