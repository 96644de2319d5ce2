/*
 * Shows a stretched background picture with a 32x32 spinner centered over it. The control's size
 * comes from a rectangle the host supplies. Setting RenderRect to a new value stores it and calls
 * DoLayout, which resizes the control to the rectangle's size, recenters the spinner and repaints.
 * The rectangle's position is not used. The spinner is added to Controls first, so it sits above
 * the docked background image.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.DesktopViewer.Properties;

namespace Obrotro.DesktopViewer
{
    public class SizingScreen : UserControl
    {
        /// <summary>
        /// An all-zero rectangle counts as unset, so the getter falls back to the control's current
        /// size.
        /// </summary>
        private Rectangle renderRect = new Rectangle(0, 0, 0, 0);
        private IContainer components;
        internal PictureBox sizingImage;
        private PictureBox spinnerBox;

        public SizingScreen()
        {
            InitializeComponent();
        }

        public void DoLayout()
        {
            // Do the layout based on the RenderRect
            Size = RenderRect.Size;

            // Center the spinner based on the new control size
            var pt = new Point((Size.Width - spinnerBox.Width)/2, (Size.Height - spinnerBox.Height)/2);
            spinnerBox.Location = pt;

            Invalidate();
        }

        public Rectangle RenderRect
        {
            private get
            {
                if (!renderRect.IsEmpty)
                {
                    return renderRect;
                }
                return new Rectangle(0, 0, Width, Height);
            }
            set
            {
                if (renderRect == value)
                {
                    return;
                }

                renderRect = value;

                // Do a layout
                DoLayout();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            sizingImage = new PictureBox();
            spinnerBox = new PictureBox();
            ((ISupportInitialize)sizingImage).BeginInit();
            ((ISupportInitialize)spinnerBox).BeginInit();
            SuspendLayout();
            // 
            // sizingImage
            // 
            sizingImage.BackColor = Color.FromArgb(201, 205, 213);
            sizingImage.Dock = DockStyle.Fill;
            sizingImage.Location = new Point(0, 0);
            sizingImage.Name = "sizingImage";
            sizingImage.Size = new Size(150, 150);
            sizingImage.SizeMode = PictureBoxSizeMode.StretchImage;
            sizingImage.TabIndex = 0;
            sizingImage.TabStop = false;
            // 
            // spinnerBox
            // 
            spinnerBox.Image = Resources._000_Preloader_32x32;
            spinnerBox.Location = new Point(4, 4);
            spinnerBox.Name = "spinnerBox";
            spinnerBox.Size = new Size(32, 32);
            spinnerBox.SizeMode = PictureBoxSizeMode.AutoSize;
            spinnerBox.TabIndex = 1;
            spinnerBox.TabStop = false;
            // 
            // SizingScreen
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.Transparent;
            Controls.Add(spinnerBox);
            Controls.Add(sizingImage);
            Name = "SizingScreen";
            ((ISupportInitialize)sizingImage).EndInit();
            ((ISupportInitialize)spinnerBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
