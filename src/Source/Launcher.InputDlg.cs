/*
 * Dialog for adding or editing a launcher command's path, argument, working directory and alias;
 * when given a command it only prefills the text boxes from it. OK validates the trimmed path and,
 * only on success, builds a new Command into the public field and closes with DialogResult.OK. On
 * failure the reason shows in the red label and the dialog stays open. Cancel closes through its
 * DialogResult and the form's CancelButton, leaving the field null.
 */
namespace Launcher {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ExtensionMethods;

    // コマンドの追加と編集のダイアログ
    public class InputDlg : Form {

        /// <summary>
        /// Stays null until OK succeeds, since the constructor argument is never stored here;
        /// callers should read the result only after DialogResult.OK.
        /// </summary>
        public Command command;

        public InputDlg(Command command) {
            InitializeComponent();
            this.Text = (command == null) ? Resource1.OpeAppendCommand : Resource1.OpeEditCommand;
            if (command != null) {
                textBoxFullpath.Text = command.fullpath;
                textBoxArgument.Text = command.argument;
                textBoxDirectory.Text = command.directory;
                textBoxAlias.Text = command.alias;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            var path = textBoxFullpath.Text.Trim();
            // Only the path is trimmed, so a whitespace-only entry fails here; the other fields
            // are kept exactly as typed.
            if (path.IsNullOrWhiteSpace()) {
                labelError.Text = Resource1.ErrorEmptyInput;
                return;
            }
            var error = Utils.CheckFileName(path);
            // Any non-empty text from CheckFileName counts as the reason and is shown after the
            // generic message.
            if (!error.IsNullOrEmpty()) {
                labelError.Text = Resource1.ErrorInvalidPath + " " + error;
                return;
            }
            // A new object each time, so an edited command passed in is left unchanged.
            command = new Command();
            command.fullpath = path;
            command.argument = textBoxArgument.Text;
            command.directory = textBoxDirectory.Text;
            command.alias = textBoxAlias.Text;
            DialogResult = DialogResult.OK;
        }

        private void buttonFile_Click(object sender, EventArgs e) {
            using (var dlg = new OpenFileDialog()) {
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    textBoxFullpath.Text = dlg.FileName;
                }
            }
        }

        private void buttonFolder_Click(object sender, EventArgs e) {
            using (var dlg = new FolderBrowserDialog()) {
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    textBoxDirectory.Text = dlg.SelectedPath;
                }
            }
        }

        private void InitializeComponent() {
            this.labelFullpath = new System.Windows.Forms.Label();
            this.labelArgument = new System.Windows.Forms.Label();
            this.labelDirectory = new System.Windows.Forms.Label();
            this.labelAlias = new System.Windows.Forms.Label();
            this.textBoxFullpath = new System.Windows.Forms.TextBox();
            this.textBoxArgument = new System.Windows.Forms.TextBox();
            this.textBoxDirectory = new System.Windows.Forms.TextBox();
            this.textBoxAlias = new System.Windows.Forms.TextBox();
            this.buttonFile = new System.Windows.Forms.Button();
            this.buttonFolder = new System.Windows.Forms.Button();
            this.labelError = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelFullpath
            // 
            this.labelFullpath.Location = new System.Drawing.Point(12, 15);
            this.labelFullpath.Size = new System.Drawing.Size(96, 20);
            this.labelFullpath.Text = Resource1.StrFullpath;
            // 
            // labelArgument
            // 
            this.labelArgument.Location = new System.Drawing.Point(12, 43);
            this.labelArgument.Size = new System.Drawing.Size(96, 20);
            this.labelArgument.Text = Resource1.StrArgument;
            // 
            // labelDirectory
            // 
            this.labelDirectory.Location = new System.Drawing.Point(12, 71);
            this.labelDirectory.Size = new System.Drawing.Size(96, 20);
            this.labelDirectory.Text = Resource1.StrDirectory;
            // 
            // labelAlias
            // 
            this.labelAlias.Location = new System.Drawing.Point(12, 99);
            this.labelAlias.Size = new System.Drawing.Size(96, 20);
            this.labelAlias.Text = Resource1.StrAlias;
            // 
            // textBoxFullpath
            // 
            this.textBoxFullpath.Location = new System.Drawing.Point(110, 12);
            this.textBoxFullpath.Name = "textBoxFullpath";
            this.textBoxFullpath.Size = new System.Drawing.Size(320, 20);
            // 
            // textBoxArgument
            // 
            this.textBoxArgument.Location = new System.Drawing.Point(110, 40);
            this.textBoxArgument.Name = "textBoxArgument";
            this.textBoxArgument.Size = new System.Drawing.Size(320, 20);
            // 
            // textBoxDirectory
            // 
            this.textBoxDirectory.Location = new System.Drawing.Point(110, 68);
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.Size = new System.Drawing.Size(320, 20);
            // 
            // textBoxAlias
            // 
            this.textBoxAlias.Location = new System.Drawing.Point(110, 96);
            this.textBoxAlias.Name = "textBoxAlias";
            this.textBoxAlias.Size = new System.Drawing.Size(320, 20);
            // 
            // buttonFile
            // 
            this.buttonFile.Image = Resource1.ImageFile;
            this.buttonFile.Location = new System.Drawing.Point(436, 10);
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.Size = new System.Drawing.Size(32, 24);
            this.buttonFile.Click += new System.EventHandler(this.buttonFile_Click);
            // 
            // buttonFolder
            // 
            this.buttonFolder.Image = Resource1.ImageFolder;
            this.buttonFolder.Location = new System.Drawing.Point(436, 66);
            this.buttonFolder.Name = "buttonFolder";
            this.buttonFolder.Size = new System.Drawing.Size(32, 24);
            this.buttonFolder.Click += new System.EventHandler(this.buttonFolder_Click);
            // 
            // labelError
            // 
            this.labelError.ForeColor = System.Drawing.Color.Red;
            this.labelError.Location = new System.Drawing.Point(12, 130);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(290, 20);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(312, 126);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 24);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(393, 126);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 24);
            this.buttonCancel.Text = "Cancel";
            // 
            // InputDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(480, 162);
            this.Controls.Add(this.labelFullpath);
            this.Controls.Add(this.labelArgument);
            this.Controls.Add(this.labelDirectory);
            this.Controls.Add(this.labelAlias);
            this.Controls.Add(this.textBoxFullpath);
            this.Controls.Add(this.textBoxArgument);
            this.Controls.Add(this.textBoxDirectory);
            this.Controls.Add(this.textBoxAlias);
            this.Controls.Add(this.buttonFile);
            this.Controls.Add(this.buttonFolder);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelFullpath;
        private System.Windows.Forms.Label labelArgument;
        private System.Windows.Forms.Label labelDirectory;
        private System.Windows.Forms.Label labelAlias;
        private System.Windows.Forms.TextBox textBoxFullpath;
        private System.Windows.Forms.TextBox textBoxArgument;
        private System.Windows.Forms.TextBox textBoxDirectory;
        private System.Windows.Forms.TextBox textBoxAlias;
        private System.Windows.Forms.Button buttonFile;
        private System.Windows.Forms.Button buttonFolder;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
