using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.IO.IsolatedStorage;

namespace com.priroza {

  /** 
   * -----------------------------------------------------------
   *
   *  provides utility to recognize application crashes and generate a crash 
   *  dump file containing the relevant application information. the software
   *  automatically integrates the isolated storage and available application
   *  configuration files. this utility also provides a dialog enabling the 
   *  user to email the crash dump file via MAPI.
   *
   * -----------------------------------------------------------
  */
  public class CrashDump {

    private CrashDump() {
    }

    private static IsolatedStorageFile isoStore = null;
    private static string configFile = null;
    private static bool showDialog = true;

    public static void AddHandler( IsolatedStorageFile isoStore,
                                   string configFile ) {
      // remember this data
      // -------------------------------
      CrashDump.isoStore = isoStore;
      CrashDump.configFile = configFile;

      // add exception handlers
      // -------------------------------
      Application.ThreadException += new ThreadExceptionEventHandler( ThreadExceptionHandler );
      // This has to run before the first form is created, or Windows Forms throws
      // InvalidOperationException. With CatchException, UI-thread errors go to ThreadException
      // instead of the domain handler.
      Application.SetUnhandledExceptionMode( UnhandledExceptionMode.CatchException );
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler( UnhandledException );
    }

    private static void HandleException( Exception exception ) {
      Cursor.Current = Cursors.WaitCursor;

      // The dump is written before any dialog appears, so the file the dialog names already
      // exists.
      generate( exception, isoStore, configFile );

      Cursor.Current = Cursors.Default;
    }

    private static void ThreadExceptionHandler( object sender, ThreadExceptionEventArgs args ) {
      HandleException( args.Exception );
      // Environment.Exit does not return, so the catch only sees failures from the dialog or mail
      // code. In that case the original exception is raised again.
      if ( showDialog ) {
        try {
          showExceptionDialog();

          // close application
          Environment.Exit( 0 );

        } catch {
          throw args.Exception;
        }
      } else {

        throw args.Exception;

      }
    }

    private static void UnhandledException( object sender, UnhandledExceptionEventArgs e ) {
      HandleException( (Exception)e.ExceptionObject );
      // Errors from non-UI threads arrive here. The flow matches the UI-thread handler.
      if ( showDialog ) {
        try {
          showExceptionDialog();

          // close application
          Environment.Exit( 0 );

        } catch {
          throw (Exception)e.ExceptionObject;
        }
      } else {

        throw (Exception)e.ExceptionObject;

      }
    }

    private static void showExceptionDialog() {
      // The trailing space lets the message read "... <description> has stopped".
      string application = VersionInfo.Product + " " + VersionInfo.Description + " ";
      string version = VersionInfo.FileVersion;

      // ask the user whether to send the crash dump to the vendor
      // -------------------------------
      if ( MessageBox.Show( "Sorry, the application " + application +
                            "has stopped unexpectedly.\n" +
                            "A crash dump file has been created and saved under:\n\n  " +
                            fileName + ".\n\n" +
                            "Do you want to email this file to support@vendor-support.example " +
                            "for analysis?",
                            "Fatal Error",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Hand ) == DialogResult.Yes ) {
        Mapi mapi = new Mapi();

        // If logon fails, nothing is sent and no result message is shown.
        if ( mapi.Logon( IntPtr.Zero ) ) {
          mapi.AddRecip( "support@vendor-support.example", null, false );
          mapi.Attach( fileName );
          if ( mapi.Send( "application crash dump",
                   "application: " + application + "\n\n" +
                   "version:     " + version ) ) {
            MessageBox.Show( "Crash dump successfully submitted to support@vendor-support.example.",
                             "Success",
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Asterisk );
          } else {
            MessageBox.Show( "Could not send the crash dump to " +
                             "support@vendor-support.example.",
                             "Failure",
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Exclamation );
          }
          // This runs after both a successful and a failed send.
          mapi.Logoff();
        }
      }
    }

    private static string fileName {
      get {
        // The name is fixed, and File.CreateText overwrites an existing file, so each crash
        // replaces the previous dump.
        return Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + Path.DirectorySeparatorChar + "udpconfcCrashDump.txt";
      }
    }

    private static void generate( Exception e, IsolatedStorageFile isoStore, string configFile ) {
      // Every failure while writing is swallowed so that the crash handler never raises a second
      // exception. The dump may then be partial.
      try {
        // The writer is closed even when a section throws, so the dump keeps what was written.
        using ( StreamWriter w = File.CreateText( fileName ) ) {

          // time stamp
          // -------------------------------
          w.WriteLine( "crash dump at " + Environment.MachineName + " from " + DateTime.Now.ToString() );

          // exception
          // -------------------------------
          w.WriteLine( "-------------------- exception ------------------------------" );
          dumpException( w, e );

          w.WriteLine();
          w.WriteLine( "-------------------- isolated storage -----------------------" );
          // Files at the isolated storage root are written first, then each subdirectory in
          // depth-first order.
          backupIsolatedStorage( w, isoStore );

          w.WriteLine( "-------------------- configuration  -------------------------" );
          backupConfiguration( w, configFile );

          w.WriteLine( "-------------------- end ------------------------------------" );

          w.Close();
        }
      } catch {
      }
    }

    private static void backupIsolatedStorage( StreamWriter stream, IsolatedStorageFile isoStore ) {
      if ( isoStore != null ) {
        try {
          // A file that cannot be opened is skipped, and the rest are still dumped.
          foreach ( string f in isoStore.GetFileNames( "*" ) ) {
            try {
              using ( IsolatedStorageFileStream s = new IsolatedStorageFileStream( f, FileMode.Open, isoStore ) ) {
                dumpFile( stream, s, f );
              }
            } catch { }
          }

          // loop recursively though the directory structure
          dumpFiles( stream, isoStore, Path.DirectorySeparatorChar.ToString() );

        } catch ( Exception e ) {
          Console.WriteLine( e.Message );
        }
      }
    }

    private static void backupConfiguration( StreamWriter stream, string configFile ) {
      if ( configFile != null ) {

        try {
          using ( FileStream configStream = new FileStream( configFile, FileMode.Open, FileAccess.Read ) ) {
            dumpFile( stream, configStream, configFile );
          }

        } catch ( Exception exc ) {

          Console.WriteLine( exc.Message );
        }
      }
    }

    private static void dumpFiles( StreamWriter stream, IsolatedStorageFile isoStore, string root ) {
      string[] ds;

      // list directories
      // -------------------------------
      if ( root == Path.DirectorySeparatorChar.ToString() ) {
        ds = isoStore.GetDirectoryNames( "*" );
      } else {
        ds = isoStore.GetDirectoryNames( root + Path.DirectorySeparatorChar + "*" );
      }
      foreach ( string d in ds ) {
        string moreroot;

        if ( root == Path.DirectorySeparatorChar.ToString() ) {
          // Paths stay relative to the store: for example, d "logs" gives "logs", and a nested d
          // "old" then gives "logs\old".
          moreroot = d;
        } else {
          moreroot = root + Path.DirectorySeparatorChar + d;
        }

        // list files in directories
        // -------------------------------
        foreach ( string f in isoStore.GetFileNames( moreroot + Path.DirectorySeparatorChar + "*.*" ) ) {
          try {
            using ( IsolatedStorageFileStream s = new IsolatedStorageFileStream( moreroot + Path.DirectorySeparatorChar + f, FileMode.Open, isoStore ) ) {
              dumpFile( stream, s, moreroot + Path.DirectorySeparatorChar + f );
            }
          } catch { }
        }

        // This recurses into each subdirectory after its own files are written.
        dumpFiles( stream, isoStore, moreroot );
      }
    }

    /*
     * dumps the content of the specified file stream to the specified stream writer
     */
    private static void dumpFile( StreamWriter stream,
                                  FileStream fileStream,
                                  string fileName ) {
      // The header is flushed before reading, so it appears even if reading the file fails.
      stream.WriteLine( "############# " + fileName + "#################" );
      stream.Flush();
      try {

        // The loop is bounded by Length, so ReadByte's -1 end marker is never written. Each byte
        // becomes one char, so non-ASCII text is not decoded.
        while ( fileStream.Position < fileStream.Length ) {
          stream.Write( (char)fileStream.ReadByte() );
        }

      } catch { }
      // The separating newline is written even when reading stopped early.
      stream.WriteLine();
      stream.Flush();

    }

    private static void dumpException( StreamWriter stream, Exception e ) {
      // exception
      // --------------------------------
      string str = e.ToString();

      if ( str != null )
        try {
          stream.Write( str );
          stream.Flush();
          return;   //  Return inside try block will cause finally to be executed.
        }
        catch {
          return;
        }
      finally {   //  write to the Console - if an exception was thrown above,
        Console.Write( str );    //  details will be lost in the log file
      }          //  but this message will be printed to console
    }


  }
}
