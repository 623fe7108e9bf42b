/*
 * Keeps a read-only, borderless-scrollbar rich text box's text vertically centred by measuring the
 * wrapped text and moving the control's text rectangle down. ClientArea reads and writes that
 * rectangle through raw window messages; SetVerticalMiddle runs on every resize and after
 * SetMiddleStr replaces the text. A thin black border is painted by hand.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BulkConfirm
{
    public sealed class CustomRichText : RichTextBox
    {
        public CustomRichText()
        {
            BorderStyle = BorderStyle.FixedSingle;
            Dock = DockStyle.Fill;
            Multiline = true;

		    ReadOnly = true;
		    ScrollBars = RichTextBoxScrollBars.None;
		    SizeChanged += new EventHandler(SizeChangeEvent);
        }

        /// <summary>
        /// Raised after each ClientArea assignment that reaches the control, i.e. only while
        /// Multiline.
        /// </summary>
        public EventHandler ClientAreaChanged;

        public Rectangle ClientArea
        {
            get
            {
                // An unmanaged buffer sized for Rectangle receives the rectangle written by
                // message 178, is copied back and freed.
                var ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Rectangle)));
                var msg = Message.Create(Handle, 178, IntPtr.Zero, ptr);
                base.WndProc(ref msg);
                var rect = (Rectangle)Marshal.PtrToStructure(ptr, typeof(Rectangle));
                Marshal.FreeCoTaskMem(ptr);
                return rect;
            }
            set
            {
            	// Single-line controls return without sending message 179, refreshing or raising
            	// ClientAreaChanged.
            	if (!Multiline)
            		return;
                var ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Rectangle)));
                Marshal.StructureToPtr(value, ptr, false);
                var msg = Message.Create(Handle, 179, IntPtr.Zero, ptr);
                base.WndProc(ref msg);
                Marshal.FreeCoTaskMem(ptr);
                
                Refresh();
                
                ClientAreaChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        public void SetMiddleStr(string s)
        {
        	Text = s;
        	SetVerticalMiddle();
        }
        
        private void SizeChangeEvent(object sender, EventArgs e)
        {
        	SetVerticalMiddle();
        }
        
        private void SetVerticalMiddle()
        {
            try
            {
                var rect = ClientArea;
                var size = rect.Size;
                Size textSize = GetTextSize(size);
                // Centres only when text uses under half the height: height 100, text 30 gives Y =
                // 35; text 60 gives Y = 0.
                if (textSize.Height * 2 < rect.Height)
                {
                    rect.Y = (rect.Height - textSize.Height) / 2;
                }
                else
                {
                    rect.Y = 0;
                }
                ClientArea = rect;
            } catch {
            }
        }
        
        /// <summary>
        /// Word-wrapped measurement inside proposedSize, so narrower widths yield taller text.
        /// </summary>
        Size GetTextSize(Size proposedSize)
        {
            using (var graphics = CreateGraphics())
            {
                return TextRenderer.MeasureText(graphics, Text,
                	Font, proposedSize, TextFormatFlags.WordBreak);
            }
        }
        
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Subtracting 1 keeps the right and bottom edges visible, since DrawRectangle spans
            // width+1 pixels.
            int borderBoxWidth = ClientRectangle.Right - 1;
			int borderBoxHeight = ClientRectangle.Bottom - 1;

			using (Pen p = new Pen(Color.Black))
			using (Graphics g = CreateGraphics())
				g.DrawRectangle(p, new Rectangle(0, 0, borderBoxWidth, borderBoxHeight));
        }
    }
}
