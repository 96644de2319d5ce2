/*
 * Fades a form's opacity between two fixed levels using mouse enter/leave handlers. Each handler
 * sets a shared target and starts a 10 ms timer, and each tick steps the parent's Opacity 0.05
 * toward that target.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer
{
    public class Fader
    {
        const float ACTIVE_OPACITY = 1.0f;
        const float INACTIVE_OPACITY = 0.5f;

        IContainer components;
        Form parent;
        private System.Windows.Forms.Timer FadeTimer;
        /// <summary>
        /// Both handlers overwrite this, so hovering mid-fade reverses direction from the current
        /// opacity.
        /// </summary>
        float targetOpacity = INACTIVE_OPACITY;
        

        public Fader( Form Parent )
        {
            parent = Parent;
            InitializeComponent();
           
        }

        public void FadeInOnMouseEnter(object sender, EventArgs e)
        {
            fadeToOpacity( ACTIVE_OPACITY );
        }
        public void FadeOutOnMouseLeave(object sender, EventArgs e)
        {
            fadeToOpacity( INACTIVE_OPACITY );
        }

        private void fadeToOpacity( float opac )
        {
            targetOpacity = opac;

            FadeTimer.Start();
        }

        public float START_OPACITY { get { return INACTIVE_OPACITY; } }

        private void Fader_Tick(object sender, EventArgs e)
        {
            if( parent.Opacity < targetOpacity )
            {
                parent.Opacity += 0.05;
            }
            else if( parent.Opacity > targetOpacity )
            {
                parent.Opacity -= 0.05;
            }

            // Snaps and stops once within one step, so floating drift such as 0.9999 ends at
            // exactly 1.0 instead of oscillating.
            if( Math.Abs( parent.Opacity - targetOpacity ) < 0.05 )
            {
                parent.Opacity = targetOpacity;
                FadeTimer.Stop();
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.FadeTimer = new System.Windows.Forms.Timer( this.components );
            // FadeTimer
            this.FadeTimer.Interval = 10;
            this.FadeTimer.Tick += new System.EventHandler(this.Fader_Tick);
            
        }
    }
}
