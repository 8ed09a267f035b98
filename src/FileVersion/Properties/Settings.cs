using ControlLibrary;
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace FileVersion.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("FileVersion.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string E_Excel
        {
            get
            {
                return ResourceManager.GetString("E_Excel", resourceCulture);
            }
        }

        public static string E_FileInfo
        {
            get
            {
                return ResourceManager.GetString("E_FileInfo", resourceCulture);
            }
        }

        public static string E_NotFound
        {
            get
            {
                return ResourceManager.GetString("E_NotFound", resourceCulture);
            }
        }

        public static string H_Comments
        {
            get
            {
                return ResourceManager.GetString("H_Comments", resourceCulture);
            }
        }

        public static string H_CompanyName
        {
            get
            {
                return ResourceManager.GetString("H_CompanyName", resourceCulture);
            }
        }

        public static string H_FileBuildPart
        {
            get
            {
                return ResourceManager.GetString("H_FileBuildPart", resourceCulture);
            }
        }

        public static string H_FileDescription
        {
            get
            {
                return ResourceManager.GetString("H_FileDescription", resourceCulture);
            }
        }

        public static string H_FileMajorPart
        {
            get
            {
                return ResourceManager.GetString("H_FileMajorPart", resourceCulture);
            }
        }

        public static string H_FileMinorPart
        {
            get
            {
                return ResourceManager.GetString("H_FileMinorPart", resourceCulture);
            }
        }

        public static string H_FileName
        {
            get
            {
                return ResourceManager.GetString("H_FileName", resourceCulture);
            }
        }

        public static string H_FilePath
        {
            get
            {
                return ResourceManager.GetString("H_FilePath", resourceCulture);
            }
        }

        public static string H_FilePrivatePart
        {
            get
            {
                return ResourceManager.GetString("H_FilePrivatePart", resourceCulture);
            }
        }

        public static string H_FileVersion
        {
            get
            {
                return ResourceManager.GetString("H_FileVersion", resourceCulture);
            }
        }

        public static string H_InternalName
        {
            get
            {
                return ResourceManager.GetString("H_InternalName", resourceCulture);
            }
        }

        public static string H_IsDebug
        {
            get
            {
                return ResourceManager.GetString("H_IsDebug", resourceCulture);
            }
        }

        public static string H_IsPatched
        {
            get
            {
                return ResourceManager.GetString("H_IsPatched", resourceCulture);
            }
        }

        public static string H_IsPreRelease
        {
            get
            {
                return ResourceManager.GetString("H_IsPreRelease", resourceCulture);
            }
        }

        public static string H_IsPrivateBuild
        {
            get
            {
                return ResourceManager.GetString("H_IsPrivateBuild", resourceCulture);
            }
        }

        public static string H_IsSpecialBuild
        {
            get
            {
                return ResourceManager.GetString("H_IsSpecialBuild", resourceCulture);
            }
        }

        public static string H_Language
        {
            get
            {
                return ResourceManager.GetString("H_Language", resourceCulture);
            }
        }

        public static string H_LegalCopyright
        {
            get
            {
                return ResourceManager.GetString("H_LegalCopyright", resourceCulture);
            }
        }

        public static string H_LegalTrademarks
        {
            get
            {
                return ResourceManager.GetString("H_LegalTrademarks", resourceCulture);
            }
        }

        public static string H_OriginalFilename
        {
            get
            {
                return ResourceManager.GetString("H_OriginalFilename", resourceCulture);
            }
        }

        public static string H_PrivateBuild
        {
            get
            {
                return ResourceManager.GetString("H_PrivateBuild", resourceCulture);
            }
        }

        public static string H_ProductBuildPart
        {
            get
            {
                return ResourceManager.GetString("H_ProductBuildPart", resourceCulture);
            }
        }

        public static string H_ProductMajorPart
        {
            get
            {
                return ResourceManager.GetString("H_ProductMajorPart", resourceCulture);
            }
        }

        public static string H_ProductMinorPart
        {
            get
            {
                return ResourceManager.GetString("H_ProductMinorPart", resourceCulture);
            }
        }

        public static string H_ProductName
        {
            get
            {
                return ResourceManager.GetString("H_ProductName", resourceCulture);
            }
        }

        public static string H_ProductPrivatePart
        {
            get
            {
                return ResourceManager.GetString("H_ProductPrivatePart", resourceCulture);
            }
        }

        public static string H_ProductVersion
        {
            get
            {
                return ResourceManager.GetString("H_ProductVersion", resourceCulture);
            }
        }

        public static string H_SpecialBuild
        {
            get
            {
                return ResourceManager.GetString("H_SpecialBuild", resourceCulture);
            }
        }

        public static string M_Check
        {
            get
            {
                return ResourceManager.GetString("M_Check", resourceCulture);
            }
        }

        public static string M_ClipCopy
        {
            get
            {
                return ResourceManager.GetString("M_ClipCopy", resourceCulture);
            }
        }

        public static string M_DataSave
        {
            get
            {
                return ResourceManager.GetString("M_DataSave", resourceCulture);
            }
        }

        public static string M_FileEXT
        {
            get
            {
                return ResourceManager.GetString("M_FileEXT", resourceCulture);
            }
        }

        public static string M_FileRead
        {
            get
            {
                return ResourceManager.GetString("M_FileRead", resourceCulture);
            }
        }

        public static string M_FileSave
        {
            get
            {
                return ResourceManager.GetString("M_FileSave", resourceCulture);
            }
        }

        public static string M_HeadList
        {
            get
            {
                return ResourceManager.GetString("M_HeadList", resourceCulture);
            }
        }

        public static string M_SaveEXT
        {
            get
            {
                return ResourceManager.GetString("M_SaveEXT", resourceCulture);
            }
        }

        public static string M_Startup
        {
            get
            {
                return ResourceManager.GetString("M_Startup", resourceCulture);
            }
        }

        public static string T_Add
        {
            get
            {
                return ResourceManager.GetString("T_Add", resourceCulture);
            }
        }

        public static string T_Del
        {
            get
            {
                return ResourceManager.GetString("T_Del", resourceCulture);
            }
        }

        public static string T_Down
        {
            get
            {
                return ResourceManager.GetString("T_Down", resourceCulture);
            }
        }

        public static string T_Regist
        {
            get
            {
                return ResourceManager.GetString("T_Regist", resourceCulture);
            }
        }

        public static string T_Up
        {
            get
            {
                return ResourceManager.GetString("T_Up", resourceCulture);
            }
        }

        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        public static string W_DiffMsg
        {
            get
            {
                return ResourceManager.GetString("W_DiffMsg", resourceCulture);
            }
        }

        public static string W_HeadEmpty
        {
            get
            {
                return ResourceManager.GetString("W_HeadEmpty", resourceCulture);
            }
        }
    }

    internal sealed class Settings : ViewModelBase
    {
        const string _strFileName = "Setting.xml";

        const string _strDataList = "DataList.xml";

        private static Settings defaultInstance = new Settings();

        int Version = 0;

        public string MainWindow { get; set; } = string.Empty;

        public string HeadListDlg { get; set; } = string.Empty;

        public string ColumnOrder { get; set; } = string.Empty;

        public string ColumnWidth { get; set; } = string.Empty;

        public string ColumnSort { get; set; } = string.Empty;

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        //設定値
        public void SaveSetting()
        {
            //Xmlのフォーマットの設定
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "    ",
            };

            string strPath = System.IO.Path.Combine(App.WorkPath, _strFileName);
            try
            {
                using (XmlWriter writer = XmlWriter.Create(strPath, settings))
                {
                    writer.WriteStartElement("Settings");
                    writer.WriteElementString("Version", $"{App.VerInfo.VersionNum}");
                    writer.WriteElementString("MainWindow", MainWindow);
                    writer.WriteElementString("HeadListDlg", HeadListDlg);
                    writer.WriteElementString("ColumnOrder", ColumnOrder);
                    writer.WriteElementString("ColumnWidth", ColumnWidth);
                    writer.WriteElementString("ColumnSort", ColumnSort);

                    writer.WriteEndElement();
                }
            }
            catch
            {
                ;
            }
        }

        //リスト
        public bool SaveDataList(ObservableCollection<FileData> list)
        {
            //Xmlのフォーマットの設定
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "    ",
            };

            string strPath = System.IO.Path.Combine(App.WorkPath, _strDataList);
            try
            {
                using (XmlWriter writer = XmlWriter.Create(strPath, settings))
                {
                    writer.WriteStartElement("DataParam");
                    writer.WriteElementString("Version", $"{App.VerInfo.VersionNum}");

                    foreach (var item in list)
                    {
                        writer.WriteStartElement("Param");

                        writer.WriteElementString("FilePathName", item.FilePathName);
                        writer.WriteElementString("FileVersion", item.FileVersion);

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement(); //リスト
                }

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public bool LoadDataList(ObservableCollection<FileData> list)
        {
            list.Clear();

            int nVersion = 0;

            void GetCommandData(XmlReader reader)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "DataParam")
                        break;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        //バージョン
                        if ("Version" == reader.Name)
                        {
                            nVersion = Libs.CheckValue(reader.ReadString(), 0);
                        }

                        FileData it = new FileData();
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Param")
                            {
                                list.Add(it);
                                break;
                            }

                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "FilePathName":
                                        it.FilePathName = Libs.CheckValue(reader.ReadString(), string.Empty);
                                        break;

                                    case "FileVersion":
                                        it.FileVersion = Libs.CheckValue(reader.ReadString(), string.Empty);
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            //リスト
            string strPath = System.IO.Path.Combine(App.WorkPath, _strDataList);
            try
            {
                using (XmlReader reader = XmlReader.Create(strPath))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            GetCommandData(reader);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        //プロファイル
        public void LoadSetting()
        {
            string strPath = System.IO.Path.Combine(App.WorkPath, _strFileName);
            try
            {
                using (XmlReader reader = XmlReader.Create(strPath))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            GetSettings(reader);
                        }
                    }
                }
            }
            catch
            {
                ;
            }
        }

        //プロファイル
        void GetSettings(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Settings")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Version":
                            Version = Libs.CheckValue(reader.ReadString(), Version);
                            break;

                        case "MainWindow":
                            MainWindow = Libs.CheckValue(reader.ReadString(), MainWindow);
                            break;

                        case "HeadListDlg":
                            HeadListDlg = Libs.CheckValue(reader.ReadString(), HeadListDlg);
                            break;

                        case "ColumnOrder":
                            ColumnOrder = Libs.CheckValue(reader.ReadString(), ColumnOrder);
                            break;

                        case "ColumnWidth":
                            ColumnWidth = Libs.CheckValue(reader.ReadString(), ColumnWidth);
                            break;

                        case "ColumnSort":
                            ColumnSort = Libs.CheckValue(reader.ReadString(), ColumnSort);
                            break;
                    }
                }
            }
        }
    }
}
