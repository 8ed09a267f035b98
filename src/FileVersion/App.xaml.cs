/*
 * Starts the app with per-monitor DPI awareness, checks for a store package install and resolves
 * the working path from its package name, then stops if the single-instance check on MxKey fails.
 * It then hooks the dark theme, picks the UI culture from /ja or /en arguments, loads settings and
 * the saved file list into the shared FileList, and shows the main window. OnExit releases the
 * single-instance hold and the theme hook. Static helpers create or remove the startup shortcut
 * and show the about dialog.
 */
using ControlLibrary;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

namespace FileVersion {
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application {
		public const string _moduleIcon = "pack://application:,,,/Resources/FileVersion.ico";
		/// <summary>
		/// Shared list of checked files, filled at startup by LoadDataList before the main window
		/// opens.
		/// </summary>
		public static ObservableCollection<FileData> FileList { get; private set; } = new ObservableCollection<FileData>();
		public static string WorkPath { get; private set; } = string.Empty;
		public static bool StoreApp { get; private set; } = false;
		public static string StartupFile => System.IO.Path.Combine( System.Environment.GetFolderPath( Environment.SpecialFolder.Startup ), "FileVersion.lnk" );
		/// <summary>
		/// For a store install, OnStartup copies the embedded _moduleIcon to this path so the
		/// startup shortcut can point at a real file.
		/// </summary>
		public static string ModuleIcon => System.IO.Path.Combine( WorkPath, "FileVersion.ico" );
		public const string ArgsURL = "fileversion-list:";

		const string MxKey = "MELVOLIA.FileVersion";
		public static VersionInfo VerInfo { get; private set; } = new VersionInfo( Assembly.GetExecutingAssembly() );

		protected override void OnStartup( StartupEventArgs e ) {
			Win32API.SetProcessDpiAwarenessContext( (int)AwarenessContext.PerMonitorAwareV2 );

			base.OnStartup( e );

			// Must run before WorkPath is set, because the package name it outputs feeds
			// GetFilePath.
			StoreApp = Libs.GetStoreLocal( Environment.GetCommandLineArgs()[0], "21568A.JalveZo.FileVersion", out string pkgName );
			WorkPath = AssemblyData.GetFilePath( Assembly.GetExecutingAssembly(), pkgName );
			if( !_currentApp.CheckCurrent( MxKey ) ) {
				Shutdown();
				return;
			}

			// テーマダークモード設定
			ColorTheme.DllHook( false, true );

			// 前回言語情報
			string setLang = string.Empty;
			// Arguments are split with the protocol prefix, so a launch through
			// fileversion-list:/ja gives the same switches as /ja. The last switch wins, and with
			// none the empty string goes to SetCultureInfo.
			foreach( string s in Libs.ArgumentSplit( e.Args, ArgsURL, out string _ ) ) {
				switch( s.ToLower() ) {
				case "/ja":
					setLang = "ja-JP";
					break;
				case "/en":
					setLang = "en-US";
					break;
				}
			}
			global::FileVersion.Properties.Resources.Culture = Lang.SetCultureInfo( setLang );

			// モジュールアイコンコピー
			if( StoreApp )
				Libs.CopyModuleIcon( ModuleIcon, _moduleIcon );

			// 設定のロード
			global::FileVersion.Properties.Settings.Default.LoadSetting();

			// 保存リストロード
			global::FileVersion.Properties.Settings.Default.LoadDataList( FileList );

			// Main Window 表示
			new MainWindow().Show();
		}
		protected override void OnExit( ExitEventArgs e ) {
			_currentApp.Close();
			ColorTheme.DllFree();
			base.OnExit( e );
		}

		private CurrentApp _currentApp = new CurrentApp();
		public static void StartupShortcut( bool fDel ) {
			if( fDel ) {
				// A failed delete is ignored and the method just returns.
				if( System.IO.File.Exists( StartupFile ) ) {
					try {
						System.IO.File.Delete( StartupFile );
					} catch( Exception ) {
						return;
					}
				}
			} else {
				// LCID 1041 maps to /ja and any other culture to /en, so the next auto-start keeps
				// the current language.
				string a = ( 1041 == global::FileVersion.Properties.Resources.Culture.LCID ) ? "/ja" : "/en";
				ShortCut.Param p = new ShortCut.Param() { description = global::FileVersion.Properties.Resources.Title };
				// For a store install the shortcut runs cmd.exe to start the protocol link with
				// the language switch and uses the copied icon file.
				if( StoreApp ) {
					p.targetPath = "cmd.exe";
					p.arguments = "/c start fileversion-list:" + a;
					p.iconpath = ModuleIcon;
					p.style = 7;
				} else {
					p.targetPath = Environment.GetCommandLineArgs()[0];
					p.arguments = a;
				}
				ShortCut.Create( StartupFile, p );
			}
		}
		public static void AboutDlg( IntPtr hwnd ) {
			string url = StoreApp ? "https://fileversion.example/article/FileVersion.html" : "https://www.vector.co.jp/soft/winnt/util/se526302.html";
			// VerInfo is shared, so these fields are overwritten on every call before the dialog
			// is shown.
			VerInfo.Title = global::FileVersion.Properties.Resources.Title + " Version " + VerInfo.VersionStr;
			VerInfo.VectorUrl = url;
			VerInfo.Copyright = "Copyright 2024-2026.";
			VerInfo.IconImage = new System.Windows.Media.Imaging.BitmapImage( new System.Uri( _moduleIcon ) );
			new AboutDialog( VerInfo ).Show3( hwnd );
		}
	}
}
