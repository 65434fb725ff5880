/*
 * Rebuilds the update.xml manifest beside the executable from the contents of its filelist folder
 * when the publish button is clicked. make loads the manifest, empties its fileList node and sets
 * absPath, then GetFile walks the folder tree recursively, adding one file element per file and
 * counting them in the static filecount. make then writes that count into the update element and
 * saves the document.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;


namespace erp.Server
{
    public class frmPublish : System.Windows.Forms.Form
    {

        #region 声明或定义成员变量
        /// <summary>
        /// 更新目录下总文件数
        /// </summary>
        private static int filecount = 0;

        private Button btnPublish;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        
        /// <summary>
        /// 升级文件所在web服务器上的路径
        /// </summary>
        string webPath = "";
        /// <summary>
        /// 升级文件所在本地服务器上的绝对路径
        /// </summary>
        string absPath = "";
        #endregion

        public frmPublish()
        {
            InitializeComponent();
        }

        private void btnPublish_Click(object sender, System.EventArgs e)
        {
           make();
        }

        #region 自定义方法

        private void make()
        {
            // filecount is static and outlives each run and form instance, so without this reset a
            // second publish would add to the previous total.
            filecount = 0;//初始化filecount
            //创建一个文档
            XmlDocument xmlDoc = new XmlDocument();
            //载入更新文件
            xmlDoc.Load(Application.StartupPath + "\\update.xml");
            // RemoveAll clears both the children and any attributes of fileList before it is
            // refilled.
            XmlNode xn = xmlDoc.SelectSingleNode("/update/fileList");
            //清空文件列表
            xn.RemoveAll();
            //设置升级文件在web服务器上的路径
            webPath = xmlDoc.SelectSingleNode("update").Attributes["webpath"].Value;
            // The trailing separator matters: with absPath "C:\app\filelist\", the file
            // "C:\app\filelist\bin\a.dll" gets the virname "bin\a.dll", with no leading backslash.
            absPath = Path.GetFullPath(Application.StartupPath + "\\filelist\\");
            // GetFile reads absPath, so this call must come after it is set.
            GetFile(absPath, xn, xmlDoc);
            //更新文档中的总文件数
            xmlDoc.SelectSingleNode("update").Attributes["count"].Value = filecount.ToString();
            //保存文档
            xmlDoc.Save(Application.StartupPath + "\\update.xml");
            MessageBox.Show("发布成功！");
            this.Close();
        }

        /// <summary>
        /// Adds the files of path before it recurses into subfolders, and appends every entry flat
        /// under xn whatever its depth.
        /// </summary>
        private void GetFile(string path, XmlNode xn, XmlDocument xd)
        {
            string[] strFiles = Directory.GetFiles(path);
            string[] strDirs = Directory.GetDirectories(path);
            foreach (string file in strFiles)//遍历所有文件
            {
                filecount++; //文件数加一
                FileInfo fi = new FileInfo(file);
                //添加文件节点
                XmlElement xe = xd.CreateElement("file");
                //添加文件属性
                xe.SetAttribute("name", fi.Name);
                //此处是"本地文件名"(对应实际文件名，含相对路径)
                xe.SetAttribute("virname", fi.FullName.Replace(absPath, ""));
                //添加文件大小属性
                xe.SetAttribute("size", fi.Length.ToString());
                //添加文件最后修改日期属性
                xe.SetAttribute("lastwritedate", fi.LastWriteTime.ToString());
                //添加文件版本属性
                xe.SetAttribute("version", FileVersionInfo.GetVersionInfo(fi.FullName).FileVersion);
                xn.AppendChild(xe);
                //如果文件名是lms.exe就将该文件版本写入文档中的程序更新版本
                if (fi.Name.ToLower() == "lms.exe")
                {
                    xd.SelectSingleNode("update").Attributes["version"].Value = FileVersionInfo.GetVersionInfo(fi.FullName).FileVersion;
                }
            }
            foreach (string dir in strDirs)
            {
                GetFile(dir, xn, xd);
            }
        }
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPublish));
            this.btnPublish = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnPublish
            // 
            this.btnPublish.Location = new System.Drawing.Point(67, 44);
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.Size = new System.Drawing.Size(92, 32);
            this.btnPublish.TabIndex = 0;
            this.btnPublish.Text = "发布";
            this.btnPublish.UseVisualStyleBackColor = true;
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // frmPublish
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(220, 126);
            this.Controls.Add(this.btnPublish);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPublish";
            this.Text = "发布更新";
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

    }
}
