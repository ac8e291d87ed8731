/*
 * Scans ./build/licensee for XML license files. For each valid one, it prints the licensee and
 * product, stores them as user environment variables, and writes a fresh .targets.mk make fragment
 * into a per-licensee subfolder. A failure on one file is reported and the loop moves on.
 */
using System;
using System.IO;

using FenbeZo;

namespace lm
{
    class LicenseClient
    {
        static void Main(string[] args)
        {
            string path = Directory.GetCurrentDirectory();

            // The path is relative to the working directory. Only top-level .xml files are taken,
            // so files inside the licensee subfolders are not scanned.
            string[] licenseFiles = Directory.GetFiles( "./build/licensee", "*.xml", SearchOption.TopDirectoryOnly );

            foreach( string path1 in licenseFiles )
            {
                // An exception for one file prints its message, and the loop continues with the
                // next file.
                try
                {
                    bool isLicneseFile = ProductLicense.isLicenseFile( path1 );
                    if( !isLicneseFile )
                    {
             Console.WriteLine( "invalid license" );
                        continue;
                    }

                    ProductLicense product1 = ProductLicense.Load( path1 );

                    Console.WriteLine( "Licensee {0}", product1.licenseeName );
                    Console.WriteLine( "Product  {0}", product1.productName );

                    // User-level variables persist for the user's later processes. Each valid file
                    // overwrites the licensee value set by the one before.
                    Environment.SetEnvironmentVariable( "BRAROBEX_LICENSEE", product1.licenseeName, EnvironmentVariableTarget.User );

                    // On the first file, path is the working directory. After that, it holds the
                    // previous licensee's folder, assigned below.
                    Environment.SetEnvironmentVariable( product1.productName, path, EnvironmentVariableTarget.User );
    				path = "./build/licensee/" + product1.licenseeName;
                    isLicneseFile = Directory.Exists( path );
                    if( !isLicneseFile )
                        Directory.CreateDirectory( "./build/licensee/" + product1.licenseeName );

                    string targets = path + "/.targets.mk";
                    // The flag is negated, so the delete runs only when the file already exists.
                    isLicneseFile = !File.Exists( targets );
                    if( !isLicneseFile )
                        File.Delete( targets );


                    var cpuTypes = new StreamWriter( targets );

                    cpuTypes.WriteLine( "##" );
                    cpuTypes.WriteLine( "#" );
                    cpuTypes.WriteLine( "#  Copyright © 1989-" + DateTime.Now.Year + " by Jane Doe" );
                    cpuTypes.WriteLine( "#  All rights reserved." );
                    cpuTypes.WriteLine( "#" );
                    cpuTypes.WriteLine( "#  This file contains confidential, unpublished, proprietary source code." );
                    cpuTypes.WriteLine( "#  The copyright notice above does not evidence any actual or intended" );
                    cpuTypes.WriteLine( "#  publication of such source code." );
                    cpuTypes.WriteLine( "#" );
                    cpuTypes.WriteLine( "#  You need a license to use this code - contact www.vendor.example" );
                    cpuTypes.WriteLine( "#" );
                    cpuTypes.WriteLine( "##" );
                    // Backslash continuations join the targets into one exported make list, and
                    // the empty line ends it.
                    cpuTypes.WriteLine( "export _TARGETS= \\" );
                    cpuTypes.WriteLine( "\tCC8051 \\" );
                    cpuTypes.WriteLine( "\tWin32 \\" );
                    cpuTypes.WriteLine( "" );
                    cpuTypes.Close();

                  } 
                catch( Exception ex )
                {
                    Console.WriteLine( ex.Message );
                }

            }

        }
    }
}
