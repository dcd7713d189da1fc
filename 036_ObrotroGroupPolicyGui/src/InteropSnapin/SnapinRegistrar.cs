/*
 * Adds and removes the MMC registry entries under HKEY_LOCAL_MACHINE that announce snap-ins and
 * the node types they extend. Each static call builds a fresh SnapReg. The SnapReg first scans the
 * given types and keeps each qualifying class that has a SnapinIn attribute, together with its
 * SnapinImport attributes. It then writes or deletes keys for what it found, and the two attribute
 * classes only carry the strings that go into the registry.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace Obrotro.GroupPolicy.Gui.InteropSnapin
{
	using Microsoft.Win32;
	using Marshal = System.Runtime.InteropServices.Marshal;

	internal class SnapinRegistrar
	{
		public static void Register(Assembly a)
		{
			SnapinRegistrar.SnapReg reg = new SnapinRegistrar.SnapReg();
			reg.Register(a);
		}

		public static void UnRegister(Assembly a)
		{
			SnapinRegistrar.SnapReg reg = new SnapinRegistrar.SnapReg();
			reg.UnRegister(a);
		}

		private class SnapReg
		{
			private void FindAllAttributes( Type[] types )
			{
				foreach( Type t in types )
				{
					// A type counts only if it is COM-visible, is a class, is public or nested
					// public, and is not a COM import.
					if( Marshal.IsTypeVisibleFromCom( t ) && t.IsClass )
					{
						if( t.IsPublic || t.IsNestedPublic )
							if( ! t.IsImport )
								FindAttributes( t );
					}
				}
			}

            public void UnRegister(params Type[] types)
			{
				// The scan fills fSnapinRegInfos, so it has to run before the removal step reads
				// that list.
				FindAllAttributes( types );
				UnRegister();
			}

            public void UnRegister(Assembly asm)
			{
				UnRegister( asm.GetTypes() );
			}

            public void Register(params Type[] types)
			{
				FindAllAttributes( types );

				Register();
			}

            public void Register(Assembly asm)
			{
				Register( asm.GetTypes() );
			}

            private void FindAttributes(Type t)
			{
				// GenerateGuidForType returns the Guid attribute's value when one is present, so
				// the Snapin class yields "{DEE7041B-401E-44C3-ACBD-09C1295B2E41}", with braces
				// added and letters upper-cased.
				string guid_string = "{" + Marshal.GenerateGuidForType( t ).ToString().ToUpper(
					CultureInfo.InvariantCulture ) + "}";

				object[] attribs = t.GetCustomAttributes( typeof( SnapinInAttribute ), true );

				// Types without a SnapinIn attribute are skipped even when they carry SnapinImport
				// attributes.
				if( attribs.Length != 0 )
				{
					SnapinInAttribute snapinAttrib = attribs[ 0 ] as SnapinInAttribute;
					if( snapinAttrib != null )
					{
						SnapinRegistrar.SnapinRegInfo ri = new SnapinRegistrar.SnapinRegInfo();
						ri.fAttrib = snapinAttrib;
						ri.fGUID = guid_string;

						fSnapinRegInfos.Add( ri );

						object[] import_attribs = t.GetCustomAttributes( typeof( SnapinImportAttribute ), true );

						foreach( SnapinImportAttribute import_attrib in import_attribs )
						{
							if( import_attrib != null )
								ri.fImportAttribs.Add( import_attrib );
						}
					}
				}
			}

            private void Register()
			{
				foreach( SnapinRegistrar.SnapinRegInfo ri in fSnapinRegInfos )
				{
					// Creates or reopens Snapins\{GUID} and stores the display name as NameString;
					// CreateSubKey also opens an existing key, so registering again overwrites the
					// entries instead of failing.
					RegistryKey rk = Registry.LocalMachine.OpenSubKey( "Software\\Microsoft\\MMC\\Snapins" , true );

					rk = rk.CreateSubKey( ri.fGUID );
					rk.SetValue( "NameString" , ri.fAttrib.Namestring );

					if( ri.fImportAttribs.Count > 0 )
					{
						RegistryKey rkNode = Registry.LocalMachine.OpenSubKey( "Software\\Microsoft\\MMC\\NodeTypes" , true );

						foreach( SnapinImportAttribute import_attrib in ri.fImportAttribs )
						{
							// Builds NodeTypes\{TypeGuid}\Extensions\{ImportType} and adds a value
							// named by the snap-in GUID, so for the Snapin class's first import
							// this is
							// NodeTypes\{8FC0B739-A0E1-11D1-A7D3-0000F87571E3}\Extensions\Namespace.
							rk = rkNode.CreateSubKey( import_attrib.TypeGuid );
							rk = rk.CreateSubKey( "Extensions" );
							rk = rk.CreateSubKey( import_attrib.ImportType );
							rk.SetValue( ri.fGUID , ri.fAttrib.Namestring );
						}
					}
				}
			}

            private void UnRegister()
			{
				foreach( SnapinRegistrar.SnapinRegInfo ri in fSnapinRegInfos )
				{
					try
					{
						RegistryKey rk = Registry.LocalMachine.OpenSubKey( "Software\\Microsoft\\MMC\\Snapins" , true );

						// DeleteSubKeyTree throws ArgumentException when the key is absent, and
						// the catch below then skips the node-type cleanup for this entry as well.
						rk.DeleteSubKeyTree( ri.fGUID );

						if( ri.fImportAttribs.Count > 0 )
						{
							RegistryKey rkNodes = Registry.LocalMachine.OpenSubKey( "Software\\Microsoft\\MMC\\NodeTypes" , true );

							foreach( SnapinImportAttribute import_attrib in ri.fImportAttribs )
							{
								RegistryKey rkNode = rkNodes.OpenSubKey( import_attrib.TypeGuid , true );

								if( rkNode != null )
								{
									RegistryKey rkExt = rkNode.OpenSubKey( "Extensions" , true );

									if( rkExt != null )
									{
										RegistryKey rkEnum = rkExt.OpenSubKey( import_attrib.ImportType, true );

										if( rkEnum != null )
										{
											// Only this snap-in's value is removed; the keys above
											// it are deleted bottom-up, and only once they are
											// empty, so extensions registered by others keep their
											// entries.
											rkEnum.DeleteValue( ri.fGUID , false );

											if( rkEnum.ValueCount == 0 )
												rkExt.DeleteSubKeyTree( import_attrib.ImportType );
										}

										if( rkExt.SubKeyCount == 0 )
											rkNode.DeleteSubKeyTree( "Extensions" );
									}

									if( rkNode.SubKeyCount == 0 )
										rkNodes.DeleteSubKeyTree( import_attrib.TypeGuid );
								}
							}
						}
					}
					catch( ArgumentException )
					{ }
					catch( System.Security.SecurityException )
					{ }
				}
			}

			/// <summary>
			/// Holds one SnapinRegInfo per qualifying type found by the scan; entries are only ever
			/// added.
			/// </summary>
			private ArrayList fSnapinRegInfos = new ArrayList();
		}

		private class SnapinRegInfo
		{
			/// <summary>
			/// The braced, upper-case GUID string, used both as a key name and as a value name.
			/// </summary>
			public string fGUID;
			public SnapinInAttribute fAttrib;
			/// <summary>
			/// The type's SnapinImportAttribute entries, each of which becomes one registry value.
			/// </summary>
			public ArrayList fImportAttribs = new ArrayList();
		}
	}

    /// <summary>
	/// SnapinImportAttribute class
	/// Used to mark namespaces for MMC extension snap-ins.
	/// </summary>
	[System.AttributeUsage( AttributeTargets.Class , AllowMultiple=true )]
	internal sealed class SnapinImportAttribute : System.Attribute
	{
		/// <summary>
		/// Parameterized constructor
		/// </summary>
		/// <param name="typeGuid">The target Guid.</param>
		/// <param name="importType">Identify the Import Type ("Namespace" or "ToolBar" or "Menu").</param>
		public SnapinImportAttribute( string typeGuid, string importType )
		{
			TypeGuid = typeGuid;
			ImportType = importType;
		}

		/// <summary>
		/// TypeGuid Attribute
		/// </summary>
		public string TypeGuid { get; private set; }
		/// <summary>
		/// ImportType Attribute
		/// </summary>
		public string ImportType { get; private set; }
	}

	/// <summary>
	/// SnapinInAttribute class
	/// Used to mark Primary snap-ins.
	/// </summary>
	[System.AttributeUsage( AttributeTargets.Class )]
	internal sealed class SnapinInAttribute : System.Attribute
	{
		/// <summary>
		/// Parameterized constructor.
		/// </summary>
		/// <param name="namestring">Name for the MMC (added to registry under "HKLM\SOFTWARE\Microsoft\MMC\Snapins\{GUID}" key).</param>
		/// <param name="provider">Software provider for the snap-in (required for snap-in cataloging).</param>
		/// <param name="version">Version of the snap-in (required for snap-in cataloging).</param>
		public SnapinInAttribute(string namestring, string provider, string version)
		{
			Namestring = namestring;
			Provider = provider;
			Version = version;
		}

		/// <summary>
		/// Namestring Attribute
		/// </summary>
		public string Namestring { get; set; }
		/// <summary>
		/// Provider Attribute
		/// </summary>
		public string Provider { get; set; }
		/// <summary>
		/// Version Attribute
		/// </summary>
		public string Version { get; set; }
	}
}
