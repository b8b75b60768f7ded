/*
 * Paints context menus so that items tagged with the string "Tittle" get a gradient background,
 * bold white text and a fixed application icon. Other items draw normally, plus a border rectangle
 * around the selected one. Each of the three render overrides checks the tag on its own. The
 * gradient comes from a static table keyed by the color given to the constructor, and a color
 * missing from that table falls back to a solid navy brush.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using ExtensionMethods;

namespace Launcher
{
    public class ContextMenuRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Returns the menu background color as the item border, so the base renderer's own border
        /// around a selected item blends into the menu.
        /// </summary>
        private class MyColors : ProfessionalColorTable
        {
            public override Color MenuItemBorder
            {
                get { return SystemColors.Menu; }
            }
        }

        public ContextMenuRenderer(Color tittleColor) : base(new MyColors() )
        {
            this.tittleColor = tittleColor;
        }

        Color tittleColor;

        /// <summary>
        /// Built once per renderer, scaled to 16x16, and drawn in place of a title item's own
        /// image.
        /// </summary>
        Image _imageTittle = new Icon(Resource1.IconApp, 16, 16).ToBitmap();

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // The base background is drawn first, so the title gradient and the selection border
            // paint over it.
            base.OnRenderMenuItemBackground(e);
            if ( (e.Item.Tag is string) && (string)e.Item.Tag == "Tittle")
            {
                using (var b = getGradientBrush( e.Item.ContentRectangle ))
                {
                    e.Graphics.FillRectangle(b, e.Item.ContentRectangle);
                }
            }
            else if ( ! e.Item.Selected )
            {
                // Unselected ordinary items keep only the base background.
                return;
            }
            else
            {
                // ProfessionalColors reads the default professional table rather than MyColors, so
                // this border stays visible even though the overridden MenuItemBorder matches the
                // menu.
                using (Pen p = new Pen(ProfessionalColors.MenuItemBorder))
                {
                    e.Graphics.DrawRectangle(p, e.Item.ContentRectangle);
                }
            }
        }
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (e.Item.Tag is string && ((string)e.Item.Tag) == "Tittle")
            {
                using (var brush = new SolidBrush(Color.White))
                {
                    using ( var fnt = new Font( e.Item.Font, e.Item.Font.Style | FontStyle.Bold ) )
                    { 
                        e.Graphics.DrawString(e.Item.Text, fnt, brush, e.TextRectangle);
                    }
                }
            }
            else
            {
                base.OnRenderItemText(e);
            }
        }

        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            // The image is replaced only when the title item has an image, so a title with a null
            // image goes to the base renderer.
            if (e.Image != null && (e.Item.Tag is string) && ((string)e.Item.Tag == "Tittle"))
            {
                e.Graphics.DrawImage(_imageTittle, e.ImageRectangle );
            }
            else
            { 
                base.OnRenderItemImage(e);
            }
        }


        /// <summary>
        /// Every blend has five stops at 0, 0.5, 0.7, 0.9 and 1, so the left half of a title is
        /// black. For Red, the color stays black up to the middle, reaches maroon at 70% of the
        /// width, red at 90% and yellow at the right edge.
        /// </summary>
        static readonly Dictionary<Color, ColorBlend> gradations = new Dictionary<Color, ColorBlend>()
        {
            {Color.Red, new ColorBlend()
                {
                    Colors=new []{ Color.Black, Color.Black , Color.Maroon , Color.Red , Color.Yellow },
                    Positions = new []{ 0f, 0.5f, 0.7f, 0.9f, 1f }
                } 
            }
            , {Color.Blue, new ColorBlend()
                {
                    Colors=new []{ Color.Black, Color.Navy , Color.Blue , Color.Cyan , Color.LightCyan },
                    Positions = new []{ 0f, 0.5f, 0.7f, 0.9f, 1f }
                }
            }
            , {Color.Green, new ColorBlend()
                {
                    Colors =new[] { Color.Black, Color.DarkSlateGray, Color.Green, Color.Lime, Color.GreenYellow },
                    Positions = new[] { 0f, 0.5f, 0.7f, 0.9f, 1f }
                }
            }
            , {Color.Purple, new ColorBlend()
                {
                    Colors=new []{ Color.Black, Color.Indigo , Color.Purple , Color.Magenta , Color.Violet },
                    Positions = new []{ 0f, 0.5f, 0.7f, 0.9f, 1f }
                }
            }
        };

        private Brush getGradientBrush(Rectangle rect )
        {
            try {
                // A color missing from the table makes the indexer throw, and the catch below
                // returns the navy brush.
                var colorblend = gradations[tittleColor];
                var brush = new LinearGradientBrush(rect,
                                                    colorblend.Colors[0], colorblend.Colors[colorblend.Colors.Length - 1],
                                                                     LinearGradientMode.Horizontal);
                // InterpolationColors replaces the two end colors given to the constructor. The
                // caller disposes the returned brush.
                brush.InterpolationColors = colorblend;
                return brush;
            }
            catch ( Exception ex ) {
                MyExtensions.debugLogging("Exception "+ex);
                return new SolidBrush( Color.Navy );
            }
        }
    }
}
