/*
 * Rebuilds a binary lock file in the program's startup folder when the single button is clicked.
 * The click deletes the file, then calls AddResource once for each .dwg, .dbf or .xml file in that
 * folder. Each AddResource call reloads the list from disk into m_ulog, appends one entry and
 * writes the whole list back. Each add therefore builds on the list left by the one before it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ResourceRebuild
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Shared list of entries that DeSerialiseResource fills, AddResource extends and
		/// SerialiseResource writes.
		/// </summary>
		private ArrayList m_ulog;
		private UserDetails m_udetails;
		private Stream m_tempfile;
		private string m_workPath;
		private string m_ResourceFilesPath;
		private string m_resourceFile;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_workPath = Application.StartupPath;
			// This path and m_resourceFile name the same file: the click deletes through this one,
			// while reads and writes use the other.
			m_ResourceFilesPath = Path.Combine(m_workPath,"ResourceFile.drs");
			m_resourceFile = Path.Combine(m_workPath,"ResourceFile.drs");
			m_ulog = new ArrayList();

		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(96, 72);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 80);
			this.button1.TabIndex = 0;
			this.button1.Text = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 286);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1});
			this.Name = "Form1";
			this.Text = "Form1";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			m_ulog = new ArrayList();
			// Deleting first means the first reload finds no file, creates an empty one and keeps
			// the fresh empty list, so the rebuild starts from nothing.
			File.Delete(m_ResourceFilesPath);

			
			string fileEx;
			string[] files=Directory.GetFiles(m_workPath,"*.*");
			foreach(string fileToLoad in files)
			{
				fileEx = Path.GetExtension(fileToLoad).ToLower();
				switch(fileEx)
				{
					case ".dwg":
					case ".dbf":
					case ".xml":
						// Every entry gets an empty user, the bare file name, the current time and
						// an unlocked flag.
						AddResource("",new FileInfo(fileToLoad).Name,DateTime.Now,false);
						break;
				}
			}
			MessageBox.Show("Resource Lock File Rebuilt");
		}	
		private ArrayList DeSerialiseResource()
		{
			try
			{
				// A missing file returns null and leaves m_ulog untouched, so AddResource appends
				// to the list already in memory.
				if(!File.Exists(m_resourceFile))
				{
					FileStream fStream = new FileStream(m_resourceFile,FileMode.Create);
					fStream.Close();
					return null;
				}
				m_tempfile = File.OpenRead(m_resourceFile);
				// An empty file is not deserialized, so m_ulog again keeps its current contents.
				if(m_tempfile.Length != 0)
				{
					lock (this)
					{
						BinaryFormatter bFormatter = new BinaryFormatter();
						m_ulog=(ArrayList)bFormatter.Deserialize(m_tempfile);
						m_tempfile.Close();
						return m_ulog;
					}
				}
				else
				{
					m_tempfile.Close();
					return null;
				}
			}
			catch(Exception ex) 
			{
				throw ex;
			}
		}
		private void SerialiseResource()
		{	
			try
			{
				lock (this)
				{
					Stream sWriter = File.OpenWrite(m_resourceFile);
					BinaryFormatter bFormatter = new BinaryFormatter();
					bFormatter.Serialize(sWriter,m_ulog);
					sWriter.Close();			
				}
			}
			catch(Exception ex) 
			{
				throw ex;
			}
		}
		public void AddResource(string user,string filename,DateTime dateTime,bool _lock)
		{
			try
			{
				// The return value is ignored because the call updates m_ulog itself. For example,
				// before the third add it reloads the two entries written so far.
				this.DeSerialiseResource();
				m_udetails = new UserDetails(user,filename,dateTime,_lock);
				m_ulog.Add(m_udetails.UDetails);
				SerialiseResource();
			}
			catch(Exception ex) 
			{
				throw ex;
			}			
		}
	}
}
