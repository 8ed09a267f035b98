/*
 * Holds one listed file, its live version info and a stored version, and reports mismatches and
 * errors to the WPF list as red brushes and tooltips. Update reads the version info, sets Valid,
 * and compares the live version with the stored one to set diffVersion.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace FileVersion {
	public class FileData {
		FileVersionInfo _vi;
		string _fileName;
		string _fileVersion;
		string _errorMsg;
		public FileData() { }	// WPF バインド時は明示的に定義
		public FileData( string file ) => Update( file );

		public FileVersionInfo Info => _vi;
		public string FilePathName {
			get => _fileName;
			// Only marks a missing file; Valid and the version info stay unchanged until Update is
			// called.
			set {
				_fileName = value;
				if( !System.IO.File.Exists( _fileName ) )
					_errorMsg = Properties.Resources.E_NotFound;
			}
		}
		public string FilePath => System.IO.Path.GetDirectoryName( ( Valid ) ? _vi.FileName : _fileName );
		public string FileName => System.IO.Path.GetFileName( ( Valid ) ? _vi.FileName : _fileName );
		public string FileVersion {
			// The getter gives the live version when Valid, otherwise the stored one; the setter
			// only changes the stored value used for comparison.
			get => ( Valid ) ? _vi.FileVersion : _fileVersion;
			set => _fileVersion = value;
		}
		public bool Valid { get; private set; }
		public bool diffVersion { get; private set; }
		/// <summary>
		/// Needs Application.Current.MainWindow to exist, because the normal brush is looked up
		/// from its resources.
		/// </summary>
		public System.Windows.Media.Brush DiffVersion => ( !fileError && !diffVersion ) ? (System.Windows.Media.Brush)Application.Current.MainWindow.FindResource( "LvTextItem" ) : new System.Windows.Media.SolidColorBrush( System.Windows.Media.Colors.Red );

		public bool fileError => !string.IsNullOrEmpty( _errorMsg );
		public System.Windows.Media.Brush FileExists => !fileError ? (System.Windows.Media.Brush)Application.Current.MainWindow.FindResource( "LvTextItem" ) : new System.Windows.Media.SolidColorBrush( System.Windows.Media.Colors.Red );
		public string FilePathTip => !fileError ? FilePath : _errorMsg;
		public string FileNameTip => !fileError ? FileName : _errorMsg;
		public string FileVersionTip {
			get {
				if( !fileError )
					return ( !diffVersion ) ? FileVersion : string.Format( Properties.Resources.W_DiffMsg, _fileVersion, FileVersion );
				else
					return _errorMsg;
			}
		}
		public static string ColumKey { get; set; }
		public static int gridType => 0;

		/// <summary>
		/// An empty argument re-reads the current file name. With no stored version, diffVersion is
		/// false. If reading fails, _vi and diffVersion keep their earlier values.
		/// </summary>
		public void Update( string file = "" ) {
			// ファイル名更新
			if( string.IsNullOrEmpty( file ) )
				file = _fileName;
			else
				_fileName = file;

			try {
				_vi = FileVersionInfo.GetVersionInfo( file );
				Valid = true;
				diffVersion = !string.IsNullOrEmpty( _fileVersion ) && ( _vi.FileVersion != _fileVersion );
				_errorMsg = string.Empty;
			} catch( Exception ) {
				_errorMsg = Properties.Resources.E_FileInfo;
				Valid = false;
			}
		}
		public override string ToString() {
			string s = "\r\n";
			if( Valid )
				return $"{Info}{s}";
			// This fallback prints the path and the stored version, followed by one blank line.
			var sb = new System.Text.StringBuilder( 128 );
			sb.Append( "File:             " + FilePathName + s );
			sb.Append( "FileVersion:      " + FileVersion + s + s );
			return sb.ToString();
		}
	}
}
