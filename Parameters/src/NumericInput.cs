/*
 * Holds one decimal value (curVal) that is kept between minVal and maxVal and snapped to step, and
 * shows it through a single TableLayoutPanel. RefreshControl rebuilds that panel for the current
 * mode: a plain field, a NumericUpDown, a TrackBar slider, a rotary knob, a bar gauge drawn into a
 * bitmap, or a circular dial. The Options and XmlDefinition setters set the mode, limits, step and
 * gauge look, then call RefreshControl. Most edits pass through the Value setter, which parses
 * text, uses the NumericUpDown as a range check, rewrites the field and redraws the active visual.
 * The userchange flag stops control events from re-entering that setter, and rotate marks an
 * ongoing mouse drag on the knob or gauge.
 */
namespace Parameters {
    using System;
    using System.Collections;
    using System.Resources;
    using System.Reflection;
    using System.Data;
    using System.Windows.Forms;
    using System.Xml;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;

    /// <summary>
    /// Numeric input class, based on BaseParameter class, to allow numeric input in a range of values
    /// </summary>
    public class NumericInput : BaseParameter {
        /// <summary>
        /// Field used to display numeric value
        /// </summary>
        TextBox fld;

        /// <summary>
        /// Trackbar used for the numeric value when using slider mode
        /// </summary>
        TrackBar bar;

        /// <summary>
        /// NumberUpDown control used for numeric value in default mode
        /// </summary>
        NumericUpDown updw;

        /// <summary>
        /// Table layout panel used to organize components
        /// </summary>
        TableLayoutPanel pnl;

        /// <summary>
        /// Label used to display value in readonly mode
        /// </summary>
        Label lbl;

        /// <summary>
        /// Label used to display min value in certain cases
        /// </summary>
        Label lbl_min;

        /// <summary>
        /// Label used to display max value in certain cases
        /// </summary>
        Label lbl_max;

        /// <summary>
        /// Image used as a background in button mode
        /// </summary>
        Image img_bg;

        /// <summary>
        /// Image used for the rotary cursor in button mode
        /// </summary>
        Image img_cursor;

        /// <summary>
        /// Picturebox used as a button object
        /// </summary>
        PictureBox rotary;

        /// <summary>
        /// PictureBox used to display gauge
        /// </summary>
        PictureBox lineargauge;

        /// <summary>
        /// Image used for the linear gauge cursor
        /// </summary>
        Image gaugecursor;

        /// <summary>
        /// Image used for the vertical gauge cursor
        /// </summary>
        Image verticalgaugecursor;

        /// <summary>
        /// Gauge type displayed
        /// </summary>
        GaugeType gauge;

        /// <summary>
        /// Gradient used to display a gradient linear gauge
        /// </summary>
        ColorBlend gaugeblend;

        /// <summary>
        /// Color gradient used to display a shadow effect on a gauge
        /// </summary>
        ColorBlend shadoweffect;

        /// <summary>
        /// Whether bar gauge is horizontal
        /// </summary>
        bool is_horizontal;

        /// <summary>
        /// Whether to display the cursor
        /// </summary>
        bool show_cursor;

        /// <summary>
        /// Gauge height in pixels
        /// </summary>
        int gauge_height;

        /// <summary>
        /// Brush used to red zone coloration
        /// </summary>
        Brush red_pen;

        /// <summary>
        /// Brush used to default coloration
        /// </summary>
        Brush normal_pen;

        /// <summary>
        /// Brush used to black color operations
        /// </summary>
        Brush black_pen;

        /// <summary>
        /// Brush used to white color operations
        /// </summary>
        Brush white_pen;

        /// <summary>
        /// Font used to display values in gauge mode
        /// </summary>
        Font myFont;

        /// <summary>
        /// angle at which red zone begins (when velocity gauge)
        /// </summary>
        float redzone_angle;

        /// <summary>
        /// Bitmap handler pointer used to retrieve bitmap used to generate this parameter
        /// </summary>
        BitmapHandler my_hdl;

        /// <summary>
        /// Indicates the display mode used
        /// </summary>
        NumericDisplay myDisplay;

        /// <summary>
        /// Minimum value that can be inputed
        /// </summary>
        decimal minVal;

        /// <summary>
        /// Maximum value that can be inputed
        /// </summary>
        decimal maxVal;

        /// <summary>
        /// Increment
        /// </summary>
        decimal step;

        /// <summary>
        /// Current value
        /// </summary>
        decimal curVal;

        /// <summary>
        /// decimal precision
        /// </summary>
        int precision;

        /// <summary>
        /// Previous Y position to retrieve change direction
        /// </summary>
        int previousY;

        /// <summary>
        /// Whether to apply modification
        /// </summary>
        bool rotate;

        /// <summary>
        /// whether limited bounds are defined
        /// </summary>
        bool LimitsOn;

        /// <summary>
        /// whether user or program made the modification
        /// </summary>
        bool userchange;

        /// <summary>
        /// Formatting information for this class
        /// </summary>
        public static NumberFormatInfo FormatInfo;

        /// <summary>
        /// Implementation of BitmapMaker delegate
        /// </summary>
        /// <param name="val">value to draw</param>
        /// <param name="w">width</param>
        /// <param name="h">height</param>
        /// <returns>bitmap object</returns>
        private Image BitmapMaker(string val, int w, int h) {
            // A zero width or height yields no bitmap at all.
            if ((w == 0) || (h == 0)) return null;
            // The Value setter parses val into curVal and updates the controls, so the bitmap
            // shows val rather than the value shown before.
            Value = val;
            // Forces horizontal layout for the image; the flag stays set afterwards and also
            // affects later layout and mouse mapping.
            is_horizontal = true;
            // Draws 2 pixels smaller in each direction than requested. GenerateBitmap returns null
            // unless the display mode is Gauge.
            return this.GenerateBitmap(w - 2, h - 2);
        }

        /// <summary>
        /// Bitmap generation for linear gauge type
        /// </summary>
        /// <param name="w">image width</param>
        /// <param name="h">image height</param>
        /// <returns>bitmap object</returns>
        private Image GenerateBitmap(int w, int h) {
            Graphics graphics;
            RectangleF myRect;
            LinearGradientBrush myGradient, myGradientBorder;
            float x;
            SolidBrush sbr;
            Bitmap img = null;

            graphics = null;
            myGradientBorder = null;
            myGradient = null;
            sbr = null;

            // Only Gauge mode has a bar image; in other modes the caller receives null, and
            // BarRenderer then clears the background.
            if (myDisplay != NumericDisplay.Gauge) {
                return null;
            }
            // w and h must be positive, because the Bitmap constructor rejects a zero or negative
            // size.
            img = new Bitmap(w, h);
            graphics = Graphics.FromImage(img);
        
            myRect = new RectangleF(0, 0, w, h);

            // Both Linear and Circular gauges take this solid-colour branch. It uses normal_pen
            // and red_pen, which the Options setter creates for non-gradient gauges.
            if (gauge != GaugeType.GradientLinear) {
                // redzone_angle is stored on the 0..270 degree scale of the circular dial, so
                // dividing by 270 turns it into a fraction of the bar length.
                if (redzone_angle > 0) {
                    if (is_horizontal) {
                        // Example: redzone_angle 202.5 and width 200 give x = 150, so green covers
                        // 0..150 and red covers 150..200.
                        x = (float)((double)redzone_angle * (double)myRect.Width / 270);
                        graphics.FillRectangle(normal_pen, 0, 0, x, myRect.Height);
                        graphics.FillRectangle(red_pen, x, 0, (float)((double)myRect.Width - (double)x), myRect.Height);
                    } else {
                        // Vertical bars grow upward, so the red zone sits at the top and y is the
                        // green height from the bottom. Example: height 100 and angle 135 give y =
                        // 50, so red covers 0..50 and green covers 50..100.
                        float y = (float)((double)redzone_angle * (double)myRect.Height / 270);
                        graphics.FillRectangle(red_pen, 0, 0, myRect.Width, (float)((double)myRect.Height - (double)y));
                        graphics.FillRectangle(normal_pen, 0, (float)((double)myRect.Height - (double)y), myRect.Width, myRect.Height);
                    }
                } else {
                    graphics.FillRectangle(normal_pen, 0, 0, myRect.Width, myRect.Height);
                }
            } else {
                // The gradient runs along the bar's length. The Green and Red endpoints are
                // replaced by gaugeblend's interpolation colours, which the Options setter builds.
                if (is_horizontal) {
                    myGradient = new LinearGradientBrush(myRect, Color.Green, Color.Red, LinearGradientMode.Horizontal);
                } else {
                    myGradient = new LinearGradientBrush(myRect, Color.Green, Color.Red, LinearGradientMode.Vertical);
                }
                myGradient.InterpolationColors = gaugeblend;
                graphics.FillRectangle(myGradient, myRect);
            }

            // The shadow runs across the bar's thickness, at right angles to the value axis.
            // shadoweffect goes from white at one edge, through transparent, to black at the
            // other, giving a raised look.
            if (is_horizontal) {
                myGradientBorder = new LinearGradientBrush(myRect, Color.Transparent, Color.Black, LinearGradientMode.Vertical);
            } else {
                myGradientBorder = new LinearGradientBrush(myRect, Color.Transparent, Color.Black, LinearGradientMode.Horizontal);
            }
            myGradientBorder.InterpolationColors = shadoweffect;
            graphics.FillRectangle(myGradientBorder, myRect);

            // The number is drawn twice, white first and then black one pixel up and left on top,
            // so it reads as embossed on any background colour.
            graphics.DrawString(curVal.ToString(), myFont, white_pen, 3, 2);
            graphics.DrawString(curVal.ToString(), myFont, black_pen, 2, 1);

            // There are two styles: a cursor image placed at the value, or a translucent white
            // mask over the part of the bar beyond the value.
            if (show_cursor) {
                if (is_horizontal) {
                    decimal phi, wid;
                    int pwidth;

                    // Both horizontal branches divide by maxVal - minVal, so the range must not be
                    // empty.
                    wid = maxVal - minVal;    // value range
                    phi = (decimal)((float)myRect.Width - (float)gaugecursor.Width - 4);   // cursor display area
                    // Example: range 0..100, curVal 25, width 200 and cursor width 12 give phi =
                    // 184, so the cursor's left edge is at 46.
                    pwidth = Decimal.ToInt32(((curVal - minVal) * phi) / wid);
                    graphics.DrawImage(gaugecursor, pwidth, 0, gaugecursor.Width, (int)myRect.Height);
                } else {
                    decimal wid, phi;
                    int pwidth;

                    wid = maxVal - minVal;
                    phi = (decimal)((float)myRect.Height - (float)verticalgaugecursor.Height - 4);
                    // Measured from the top using maxVal - curVal, so the maximum puts the cursor
                    // at 0 (top) and the minimum puts it at the bottom of the travel area.
                    pwidth = Decimal.ToInt32(((maxVal - curVal) * phi) / wid);
                    graphics.DrawImage(verticalgaugecursor, 0, pwidth, (int)myRect.Width, verticalgaugecursor.Height);
                }
            } else {
                // Alpha 200 of 255 makes a mostly opaque white that fades the part of the bar not
                // yet reached.
                sbr = new SolidBrush(Color.FromArgb(200, 255, 255, 255));
                if (is_horizontal) {
                    decimal wid, phi;
                    int pwidth;

                    wid = maxVal - minVal;
                    phi = (decimal)myRect.Width;
                    // Example: width 200, range 0..100 and curVal 25 give pwidth 50, so the mask
                    // covers x from 50 to 200.
                    pwidth = Decimal.ToInt32(((curVal - minVal) * phi) / wid);
                    graphics.FillRectangle(sbr, pwidth, 0, (int)myRect.Width - pwidth, (int)myRect.Height);
                } else {
                    decimal wid, phi;
                    int pwidth;

                    wid = maxVal - minVal;
                    phi = (decimal)myRect.Height;
                    // Vertical fill grows from the bottom. The mask covers the top Height - pwidth
                    // pixels; height 100 and curVal 25 leave the bottom 25 pixels coloured.
                    pwidth = Decimal.ToInt32(((curVal - minVal) * phi) / wid);
                    graphics.FillRectangle(sbr, 0, 0, (int)myRect.Width, (int)myRect.Height - pwidth);
                }
            }
            return img;
        }

        /// <summary>
        /// Refreshes the rendering
        /// </summary>
        private void RefreshControl() {
            // The panel is rebuilt from scratch on every call. The same control instances are
            // removed and added again, not recreated, so their handlers and state survive.
            pnl.Controls.Clear();
            pnl.RowStyles.Clear();
            pnl.ColumnStyles.Clear();

            // The limit labels use FormatInfo, so they always show '.' as the decimal separator
            // whatever the culture.
            lbl_max.Text = maxVal.ToString(FormatInfo);
            lbl_min.Text = minVal.ToString(FormatInfo);
            // TrackBar bounds are integers. Decimal.ToInt32 drops fractions (2.5 becomes 2) and
            // throws OverflowException outside the int range; the constructor's defaults stay
            // inside it.
            bar.Minimum = Decimal.ToInt32(minVal);
            bar.Maximum = Decimal.ToInt32(maxVal);

            // In read-only state the text field is drawn flat on the control colour and the whole
            // panel is disabled.
            if (DisplayOnly) {
                myField.BorderStyle = BorderStyle.None;
                myField.BackColor = Color.FromKnownColor(KnownColor.Control);
                pnl.Enabled = false;
            } else {
                myField.BorderStyle = BorderStyle.FixedSingle;
                myField.BackColor = Color.White;
                pnl.Enabled = true;
            }
            // Slider and Button need both limits. Without them the mode is changed to Field for
            // good, and the separate Field branch below lays that out in this same call.
            if (myDisplay == NumericDisplay.Slider) {
                if (LimitsOn) {
                    pnl.RowCount = 2;
                    pnl.ColumnCount = 1;
                    // A 30 pixel slider row sits above a 20 pixel text row, which is why the panel
                    // height is 50.
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
                    pnl.Controls.Add(bar, 0, 0);
                    pnl.Height = 50;
                    pnl.Controls.Add(myField, 0, 1);
                } else {
                    this.myDisplay = NumericDisplay.Field;
                }
            } else if (myDisplay == NumericDisplay.Button) {
                // The middle column is a fixed 54 pixels, enough for the 48 pixel knob. The side
                // columns share the rest of the width and hold the min and max labels under it.
                if (LimitsOn) {
                    pnl.RowCount = 2;
                    pnl.ColumnCount = 3;
                    pnl.Height = 72;

                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 54));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 52));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));

                    pnl.Controls.Add(rotary, 1, 0);
                    pnl.Controls.Add(myField, 1, 1);
                    pnl.Controls.Add(lbl_min, 0, 1);
                    pnl.Controls.Add(lbl_max, 2, 1);

                    // Redraws the knob angle, because the layout may have just changed to Button
                    // mode.
                    this.RotateCursor();
                } else {
                    this.myDisplay = NumericDisplay.Field;
                }
            } else if (myDisplay == NumericDisplay.Gauge) {
                // There is no LimitsOn check here. The Options setter already demotes Gauge to
                // Field when both limits are not given. The dial reuses the rotary picture box,
                // with a background painted by DrawCircularGauge.
                if (gauge == GaugeType.Circular) {
                    pnl.RowCount = 2;
                    pnl.ColumnCount = 3;
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 54));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                    pnl.Height = 72;
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 52));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));

                    pnl.Controls.Add(rotary, 1, 0);
                    pnl.Controls.Add(myField, 1, 1);
                    pnl.Controls.Add(lbl_min, 0, 1);
                    pnl.Controls.Add(lbl_max, 2, 1);
                } else if (is_horizontal) {
                    pnl.RowCount = 2;
                    pnl.ColumnCount = 3;
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10));
                    pnl.Height = 40;
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));

                    pnl.Controls.Add(lineargauge, 1, 0);
                    pnl.Controls.Add(lbl_min, 0, 1);
                    pnl.Controls.Add(myField, 1, 1);
                    pnl.Controls.Add(lbl_max, 2, 1);
                } else {
                    pnl.RowCount = 3;
                    pnl.ColumnCount = 2;
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24));
                    pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, gauge_height));
                    pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));

                    // The label alignments are changed in place and stay that way if the mode
                    // later changes.
                    lbl_max.TextAlign = ContentAlignment.BottomLeft;
                    pnl.Controls.Add(lbl_max, 1, 0);
                    pnl.Controls.Add(lineargauge, 0, 1);
                    lbl_min.TextAlign = ContentAlignment.TopLeft;
                    pnl.Controls.Add(lbl_min, 1, 2);
                    pnl.Controls.Add(myField, 1, 1);
                }
            }
            // This is a new if rather than an else-if, so Slider or Button modes demoted above end
            // up here in the same call. With limits, the NumericUpDown replaces the plain field.
            if (myDisplay == NumericDisplay.Field) {
                pnl.RowCount = 1;
                pnl.ColumnCount = 1;
                pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
                if (LimitsOn) {
                    pnl.Height = 25;
                    pnl.Controls.Add(updw, 0, 0);
                } else {
                    pnl.Height = 25;
                    pnl.Controls.Add(myField, 0, 0);
                }
            } else if (myDisplay == NumericDisplay.Hexadecimal) {
                pnl.RowCount = 1;
                pnl.ColumnCount = 1;
                pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 25));
                pnl.Height = 25;
                pnl.Controls.Add(myField, 0, 0);
            }
        }

        /// <summary>
        /// Rotates the widget over a 270° angle range
        /// </summary>
        private void RotateCursor() {
            // The knob turns up to 135 degrees either side of its rest position, a 270 degree
            // sweep in total, with the middle of the range at rest.
            int maxAngle = 135;
            int halves = 2;
            int restAngle = 0;

            int width, height;
            Graphics graphics = null;
            Bitmap img;
            decimal angle;
            decimal ratio;

            img = new Bitmap(img_cursor.Width, img_cursor.Height);
            ratio = default(decimal);
            
            // Example: range 0..100 and curVal 75 give mid 50, base_val 50, ratio 0.5 and an angle
            // of 67.5; curVal 0 gives -135. An empty or inverted range skips the division and
            // leaves the cursor at rest.
            if (minVal < maxVal) {
                decimal mid, base_val;

                mid = (maxVal + minVal) / halves;
                base_val = maxVal - mid;
                ratio = (curVal - mid) / base_val;
                angle = maxAngle * ratio;
            } else {
                angle = restAngle;
            }

            graphics = Graphics.FromImage(img);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            width = img_cursor.Width;
            height = img_cursor.Height;

            // Moves the origin to the image centre, rotates, and moves back, so the cursor turns
            // about its middle instead of its top-left corner.
            graphics.TranslateTransform((float)width / 2, (float)height / 2);
            graphics.RotateTransform((float)angle);
            graphics.TranslateTransform((float)-width / 2, (float)-height / 2);
            graphics.DrawImage(img_cursor, 0, 0, (float)width, (float)height);

            // A new rotated copy becomes the foreground image. The dial stays as BackgroundImage
            // underneath and img_cursor itself is never changed.
            rotary.Image = img;
        }

        /// <summary>
        /// Generate a color blend object from a given string
        /// </summary>
        /// <param name="sList">string with color list</param>
        private void BuildGradient(string sList) {
            string[] pList = null;
            float pIndex;
            
            // Expects HTML colour strings separated by '|'. A single colour leaves gaugeblend as
            // it was; the Options setter nulls it beforehand, so its green-to-red default then
            // applies.
            pList = sList.Split('|');
            if (pList == null) return;
            if (pList.Length <= 1) return;

            gaugeblend = new ColorBlend(pList.Length);
            pIndex = 0.0f;
            foreach (string key in pList) {
                gaugeblend.Colors[(int)pIndex] = BaseParameter.HTMLToColor(key);
                // Positions are evenly spaced from 0 to 1, as ColorBlend needs. Example: three
                // colours get positions 0, 0.5 and 1.
                gaugeblend.Positions[(int)pIndex] = (float)((double)pIndex / (double)(float)(pList.Length - 1));
                pIndex += 1.0f;
            }
        }

        /// <summary>
        /// Draws a circular gauge
        /// </summary>
        private void DrawCircularGauge() {
            Graphics graphics = null;

            // Paints into img_bg, which the Options setter replaces with a blank 48 by 48 bitmap
            // for circular gauges just before this call.
            graphics = Graphics.FromImage(img_bg);
            Rectangle rect = new Rectangle(0, 0, img_bg.Width - 2, img_bg.Height - 2);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // GDI+ angles run clockwise from the positive x axis. The dial starts at 135 and
            // sweeps 270 degrees, the same span that RotateCursor uses.
            graphics.DrawPie(new Pen(Color.Black), rect, 135, 270);
            if (redzone_angle > 0) {
                // redzone_angle is already in degrees within the 270 sweep, so the red part starts
                // that far past the start of the arc and fills the rest.
                graphics.FillPie(normal_pen, rect, 135, redzone_angle);
                graphics.FillPie(red_pen, rect, 135 + redzone_angle, 270 - redzone_angle);
            } else {
                graphics.FillPie(normal_pen, rect, 135, 270);
            }
            // A disc in the control colour, inset 10 pixels, covers the centre and leaves a 10
            // pixel coloured ring.
            graphics.FillPie(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), rect.Left + 10, rect.Top + 10, rect.Width - 20, rect.Height - 20, 0, 360);
        }

        /// <summary>
        /// Computes a correct value in a range given the cursor position
        /// </summary>
        /// <param name="v">cursor position</param>
        private void ComputeVal(decimal v) {
            decimal mid;
            decimal newval;
            decimal phi;
            // The 4 pixel margin matches the one GenerateBitmap subtracts for the cursor area, so
            // a click maps back onto the same scale the cursor is drawn on.
            decimal margin = new decimal(4);

            if (this.is_horizontal) {
                decimal wid, offset;

                // Example: width 200, cursor width 12 and range 0..100 give wid 184, so v = 46
                // gives 25.
                wid = (decimal)lineargauge.Width - (decimal)gaugecursor.Width - margin;
                phi = maxVal - minVal;
                offset = ((v * phi) / wid);
                mid = minVal + offset;
                this.curVal = mid;
            } else {
                decimal hgt, rmax, offset;

                // Callers pass v measured from the bottom edge, so larger v means a larger value.
                rmax = (decimal)lineargauge.Height - (decimal)gaugecursor.Height - margin;
                hgt = maxVal - minVal;
                offset = ((v * hgt) / rmax);
                newval = minVal + offset;
                this.curVal = newval;
            }
            // Snaps to a multiple of step by truncation, toward zero, then rounds to precision
            // digits. step must not be zero here. Example: step 0.5 and 25.7 give Truncate(51.4) =
            // 51, which is 25.5.
            newval = Decimal.Truncate(curVal / step) * step;
            curVal = newval;
            newval = Decimal.Round(curVal, precision);
            curVal = newval;
            // Clamping comes last, so neither the pixel mapping nor the snapping can leave the
            // result outside the limits.
            if (curVal > maxVal) curVal = maxVal;
            if (curVal < minVal) curVal = minVal;
        }

        /// <summary>
        /// Updates bar gauge cursor bitmap when control size changes
        /// </summary>
        private void BarRenderer(object sender, EventArgs e) {
            // Runs on every size change and after every value change, so the background always
            // matches both the size and curVal.
            lineargauge.BackgroundImage = this.GenerateBitmap(lineargauge.Width, lineargauge.Height);
        }

        /// <summary>
        /// Begins to rotate the cursor widget when mouse is depressed
        /// </summary>
        private void Rotary_RotateBegins(object sender, MouseEventArgs e) {
            // Records where the drag starts vertically. Later moves are measured from this point.
            rotary.Focus();
            this.rotate = true;
            this.previousY = e.Y;
        }

        /// <summary>
        /// Rotates the cursor widget when mouse is moving
        /// </summary>
        private void Rotary_Rotates(object sender, MouseEventArgs e) {
            if (rotate) {
                decimal newval;
                decimal dy;

                // Each pixel of vertical movement is one step, and moving down raises the value.
                // Example: step 0.5 and 4 pixels down add 2.
                dy = (new decimal(e.Y) - new decimal(this.previousY)) * this.step;
                newval = this.curVal + dy;
                newval = Decimal.Truncate(newval / this.step) * this.step;
                newval = Decimal.Round(newval, precision);
                // Out-of-range results are pinned to the nearest limit rather than rejected, so a
                // fast drag still reaches the end stop.
                if (newval >= this.minVal) {
                    if (newval <= this.maxVal) {
                        this.curVal = newval;
                    } else {
                        this.curVal = maxVal;
                    }
                } else {
                    this.curVal = minVal;
                }
                // Updating the reference point makes each move event add only its own change.
                this.previousY = e.Y;
                // With userchange true, a changed NumericUpDown value raises UpDwnValueChanged.
                // That goes through the Value setter and rewrites the text field.
                updw.Value = curVal;
                this.RotateCursor();
            }
        }

        /// <summary>
        /// Rotates the cursor widget when mouse wheel turns
        /// </summary>
        private void Rotary_RotatesWheel(object sender, MouseEventArgs e) {
            decimal newval;
            decimal dy;

            // Integer division makes one standard wheel notch (120 units) worth one step. Smaller
            // deltas from fine-grained wheels count as zero. Example: Delta -240 gives -2 steps.
            dy = ((new decimal(e.Delta / SystemInformation.MouseWheelScrollDelta)) * this.step);
            newval = this.curVal + dy;
            newval = Decimal.Truncate(newval / this.step) * step;
            newval = Decimal.Round(newval, precision);
            if (newval >= this.minVal) {
                if (newval <= this.maxVal) {
                    this.curVal = newval;
                } else {
                    this.curVal = maxVal;
                }
            } else {
                this.curVal = minVal;
            }
            updw.Value = curVal;
            this.RotateCursor();
        }

        /// <summary>
        /// Ends cursor rotation process
        /// </summary>
        private void Rotary_RotateEnds(object sender, MouseEventArgs e) {
            // After this, move events are ignored until the next press.
            this.rotate = false;
        }

        /// <summary>
        /// Allows user to begin to move the cursor in gauge mode
        /// </summary>
        private void Gauge_MouseDown(object sender, MouseEventArgs e) {
            // Shares the rotate flag with the knob. The press itself already moves the value to
            // the clicked spot.
            this.rotate = true;
            decimal pos;

            if (is_horizontal) {
                pos = e.X;
                ComputeVal(pos);
            } else {
                // Flips Y so that pos counts from the bottom edge, matching how vertical bars fill
                // upward.
                pos = lineargauge.Height - e.Y;
                this.ComputeVal(pos);
            }
            this.BarRenderer(null, null);
            // Writes curVal straight into the text field and redraws the bar; the Value setter is
            // not involved.
            myField.Text = curVal.ToString(FormatInfo);
            myField.Refresh();
        }

        /// <summary>
        /// Rotate cursor in gauge mode
        /// </summary>
        private void Gauge_MouseMove(object sender, MouseEventArgs e) {
            decimal pos;

            if (!rotate) return;
            if (this.is_horizontal) {
                // Inside the bar the pointer position is mapped; beyond either end the value is
                // pinned to the nearer limit without calling ComputeVal.
                if ((e.X >= 0) && (e.X <= lineargauge.Width)) {
                    pos = e.X;
                    ComputeVal(pos);
                } else if (e.X < 0) {
                    curVal = minVal;
                } else {
                    curVal = maxVal;
                }
            } else if ((e.Y >= 0) && (e.Y <= lineargauge.Height)) {
                pos = lineargauge.Height - e.Y;
                this.ComputeVal(pos);
            } else if (e.Y < 0) {
                // Above the top of a vertical bar means maximum, and below the bottom means
                // minimum.
                this.curVal = maxVal;
            } else {
                this.curVal = minVal;
            }
            this.BarRenderer(null, null);
            myField.Text = curVal.ToString(FormatInfo);
            myField.Refresh();
        }

        /// <summary>
        /// Ends cursor movement in gauge mode
        /// </summary>
        private void Gauge_MouseUp(object sender, MouseEventArgs e) {
            this.rotate = false;
        }

        /// <summary>
        /// Restore fld background color aspect
        /// </summary>
        private void EnterFld(object sender, EventArgs e) {
            // The field returns to a white background when it gets focus.
            myField.BackColor = Color.White;
        }

        /// <summary>
        /// Delegate used when bar value has been changed
        /// </summary>
        private void BarValueChanged(object sender, EventArgs e) {
            // Ignored while the Value setter has cleared userchange. Otherwise the integer
            // position is sent through the Value setter as text.
            if (!userchange) return;
            int v = bar.Value;
            Value = v.ToString(FormatInfo);
        }

        /// <summary>
        /// Delegate used when nupdown value has been changed
        /// </summary>
        private void UpDwnValueChanged(object sender, EventArgs e) {
            // The Value setter assigns updw.Value with userchange cleared, so that assignment does
            // not come back here and recurse.
            if (!userchange) return;
            decimal v = updw.Value;
            Value = v.ToString(FormatInfo);
        }

        /// <summary>
        /// Delegate used when text field has been left
        /// </summary>
        private void FldValueChanged(object sender, EventArgs e) {
            // Runs when focus leaves the field. Empty text is ignored and the old value kept.
            // Unparsable text is replaced with the old value, because the setter falls back to
            // curVal and rewrites the field.
            if (String.IsNullOrEmpty(myField.Text)) return;
            Value = myField.Text;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public NumericInput() {
            ResourceManager rm = null;
            // The defaults are step 1 and the full int range, so the Decimal.ToInt32 calls in
            // RefreshControl cannot overflow before limits are set.
            int s = 1;  // default step
            int im = int.MinValue;  // default minimum
            int iM = int.MaxValue;  // default maximum
            
            // Knob and gauge images come from the assembly's embedded Parameters.Resources.
            rm = new ResourceManager("Parameters.Resources", Assembly.GetExecutingAssembly());

            this.updw = null;
            this.bar = null;
            LimitsOn = false;
            show_cursor = true;
            is_horizontal = true;
            gauge_height = 100;

            type_name = "NUM";

            myDisplay = NumericDisplay.Field;

            step = s;
            precision = 0;
            gauge = GaugeType.Linear;

            minVal = im;
            maxVal = iM;

            // Wraps BitmapMaker in a delegate, exposed through DrawHandler, so this value can be
            // drawn as an image at any size.
            my_hdl = new BitmapHandler(BitmapMaker);

            lbl_min = new Label();
            lbl_min.Dock = DockStyle.Fill;
            lbl_min.TextAlign = ContentAlignment.TopRight;
            // These first label texts use default formatting; RefreshControl at the end of the
            // constructor rewrites them with FormatInfo.
            lbl_min.Text = minVal.ToString();
            lbl_max = new Label();
            lbl_max.Text = maxVal.ToString();
            lbl_max.Dock = DockStyle.Fill;
            lbl_max.TextAlign = ContentAlignment.TopLeft;

            pnl = new TableLayoutPanel();
            pnl.AutoSize = true;
            // The panel's Tag points back to this parameter, so code that holds only the control
            // can find its owner.
            pnl.Tag = this;

            // FormControl shows this label instead of the panel when the parameter is read-only.
            lbl = new Label();
            lbl.AutoSize = false;

            lbl.BackColor = Color.FromKnownColor(KnownColor.Window);
            lbl.ForeColor = Color.Black;
            lbl.BorderStyle = BorderStyle.FixedSingle;

            bar = new TrackBar();
            bar.Dock = DockStyle.Fill;
            bar.TickStyle = TickStyle.BottomRight;
            bar.ValueChanged += new EventHandler(BarValueChanged);
            // Starts at the widest integer range; RefreshControl and the Options setter narrow it
            // to the real limits.
            bar.Minimum = int.MinValue;
            bar.Maximum = int.MaxValue;

            updw = new NumericUpDown();
            updw.Dock = DockStyle.Fill;
            updw.ValueChanged += new EventHandler(UpDwnValueChanged);
            // The NumericUpDown bounds also serve as the range check in the Value setter, which
            // catches the exception they raise.
            updw.Minimum = im;
            updw.Maximum = iM;

            myField.TextAlign = HorizontalAlignment.Center;
            myField.Enter += new EventHandler(this.EnterFld);
            // The typed text is applied on Leave, not on every keystroke.
            myField.Leave += new EventHandler(this.FldValueChanged);
            myField.Dock = DockStyle.Fill;

            rotary = new PictureBox();
            rotary.BackColor = Color.Transparent;
            rotary.BorderStyle = BorderStyle.None;
            rotary.AutoSize = false;
            rotary.Width = 48;
            rotary.Height = 48;
            // Press starts a drag, move applies it, release ends it, and the wheel moves one step
            // per notch.
            rotary.MouseDown += new MouseEventHandler(Rotary_RotateBegins);
            rotary.MouseUp += new MouseEventHandler(Rotary_RotateEnds);
            rotary.MouseMove += new MouseEventHandler(Rotary_Rotates);
            rotary.MouseWheel += new MouseEventHandler(Rotary_RotatesWheel);

            // The default dial and dot images. The showas and cursor options can replace them
            // later.
            img_bg = (Image)rm.GetObject("rotary_button_bg");
            rotary.BackgroundImage = img_bg;
            img_cursor = (Image)rm.GetObject("rotary_button_dot");
            rotary.Image = img_cursor;
            previousY = 0;
            rotate = false;
            // Starts true so user changes on the slider and NumericUpDown are handled; only the
            // Value setter clears it for a short time.
            userchange = true;

            lineargauge = new PictureBox();
            lineargauge.BackColor = Color.Transparent;
            lineargauge.BorderStyle = BorderStyle.Fixed3D;
            lineargauge.Dock = DockStyle.Fill;
            // Regenerates the gauge bitmap to fit whenever the picture box is resized.
            lineargauge.SizeChanged += new EventHandler(this.BarRenderer);
            lineargauge.MouseDown += new MouseEventHandler(this.Gauge_MouseDown);
            lineargauge.MouseUp += new MouseEventHandler(this.Gauge_MouseUp);
            lineargauge.MouseMove += new MouseEventHandler(this.Gauge_MouseMove);
            gaugecursor = (Image)rm.GetObject("gauge_cursor");
            verticalgaugecursor = (Image)rm.GetObject("gauge_cursor_vert");

            // White at 0 fades to transparent by 0.5, stays clear until 0.7, then darkens to black
            // at 1. GenerateBitmap lays this across each bar.
            shadoweffect = new ColorBlend(4);
            shadoweffect.Colors[0] = Color.White;
            shadoweffect.Colors[1] = Color.Transparent;
            shadoweffect.Colors[2] = Color.Transparent;
            shadoweffect.Colors[3] = Color.Black;
            shadoweffect.Positions[0] = 0.0f;
            shadoweffect.Positions[1] = 0.5f;
            shadoweffect.Positions[2] = 0.7f;
            shadoweffect.Positions[3] = 1.0f;

            black_pen = new SolidBrush(Color.Black);
            white_pen = new SolidBrush(Color.White);
            // A 10 pixel bold font for the number drawn on bar gauges.
            myFont = new Font(new FontFamily("Arial"), 10, FontStyle.Bold, GraphicsUnit.Pixel);

            // Builds the first layout, which is Field mode with no limits, so a plain text field.
            this.RefreshControl();
        }

        /// <summary>
        /// static ctor, sets up the number formatting
        /// </summary>
        static NumericInput() {
            // A new NumberFormatInfo has invariant defaults. With '.' as decimal separator,
            // parsing and formatting give the same text on every machine, so stored values read
            // back the same.
            FormatInfo = new NumberFormatInfo();
            FormatInfo.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Whether to display a limit on gauge
        /// </summary>
        public bool UseLimits {
            get {
                return LimitsOn;
            }
            set {
                // Only flips the flag. The TrackBar and NumericUpDown bounds stay as they were,
                // and RefreshControl just picks the layout.
                LimitsOn = value;
                RefreshControl();
            }
        }

        /// <summary>
        /// Defines a minimal value
        /// </summary>
        public decimal MinValue {
            get {
                return minVal;
            }
            set {
                // Raising the minimum above the maximum pulls the maximum up to it, so minVal
                // never exceeds maxVal. Example: max 10 and a new min of 20 leave both at 20.
                if (value > maxVal) maxVal = value;
                minVal = value;
                RefreshControl();
            }
        }

        /// <summary>
        /// Define a maximum value
        /// </summary>
        public decimal MaxValue {
            get {
                return maxVal;
            }
            set {
                // The mirror of MinValue: a maximum below the minimum drags the minimum down with
                // it.
                if (value < minVal) minVal = value;
                maxVal = value;
                RefreshControl();
            }
        }

        /// <summary>
        /// Define an increment
        /// </summary>
        public decimal StepValue {
            get {
                return step;
            }
            set {
                // Only stores the step. precision and the NumericUpDown increment are worked out
                // only from the "step" option in the Options setter.
                step = value;
                RefreshControl();
            }
        }

        /// <summary>
        /// Define the display mode
        /// </summary>
        public NumericDisplay Display {
            get {
                return myDisplay;
            }
            set {
                // RefreshControl may immediately demote Slider or Button to Field when limits are
                // off.
                myDisplay = value;
                RefreshControl();
            }
        }

        /// <summary>
        /// Define whether this is a read only object
        /// </summary>
        public override bool DisplayOnly {
            set {
                IsReadOnly = value;
                // A read-only parameter disables its panel; FormControl also swaps in the plain
                // label.
                pnl.Enabled = (IsReadOnly == false);
            }
        }

        /// <summary>
        /// Generic XML definition for this parameter (used mostly by ParameterManager methods)
        /// </summary>
        public override XmlNode XmlDefinition {

            set {
                this.myDef = value;
                // The node is stored even when it is null; a null node changes nothing else.
                if (value == null) return;
                if (value.Attributes["NAME"] != null) myName = value.Attributes["NAME"].Value;
                if (value.Attributes["TYPE"] != null) this.type_name = value.Attributes["TYPE"].Value;
                // OPTIONS is applied before DEFAULT_VALUE, so the default is parsed with whatever
                // display mode and bounds the options leave in place.
                if (value.Attributes["OPTIONS"] != null) ParametersManager.SetParameterOptions(this, value.Attributes["OPTIONS"].Value);
                if (value.Attributes["DESC"] != null) myDescr = value.Attributes["DESC"].Value;
                if (value.Attributes["DEFAULT_VALUE"] != null) this.Value = value.Attributes["DEFAULT_VALUE"].Value;
                if (value.Attributes["HELP"] != null) myHint = value.Attributes["HELP"].Value;
                RefreshControl();
            }
        }

        /// <summary>
        /// Options to define the handler (in a Hashtable format)
        /// </summary>
        public override Hashtable Options {

            set {

                // Named constants for the step checks, the precision loop and the acceleration
                // factors below.
                int noStep = 0, ten = 10, defaultIncrement = 1, two = 2;

                string showas;
                ResourceManager rm = null;
                string key = null;

                showas = null;
                decimal dt;
                string gaugetype, cursor;
                string redzone = null, colors = null;
                string withcursor = null, orientation = null, height = null;
            
                cursor = null;

                rm = new ResourceManager("Parameters.Resources", Assembly.GetExecutingAssembly());

                // A null table is ignored, and the options stored earlier stay in effect.
                if (value == null) {
                    return;
                }
                this.myOptions = value;

                if (value["mandatory"] != null) {
                    key = (string)value["mandatory"];
                    // Only the exact string "yes" turns the flag on; anything else turns it off.
                    Mandatory = (key == "yes");
                }
                if (value["readonly"] != null) {
                    key = (string)value["readonly"];
                    DisplayOnly = (key == "yes");
                }
                // showas values are compared case-sensitively, and any unknown value means Field.
                // The knob background is reassigned whenever showas is present.
                if (value["showas"] != null) {
                    showas = (string)value["showas"];

                    if (showas == "slider") {
                        myDisplay = NumericDisplay.Slider;
                    } else if (showas == "hexadecimal") {
                        myDisplay = NumericDisplay.Hexadecimal;
                    } else if (showas == "button") {
                        myDisplay = NumericDisplay.Button;
                        this.img_bg = (Image)rm.GetObject("rotary_button_bg");
                    } else if (showas == "metalbutton") {
                        myDisplay = NumericDisplay.Button;
                        this.img_bg = (Image)rm.GetObject("rotary_button_bg_metal");
                    } else if (showas == "gauge") {
                        myDisplay = NumericDisplay.Gauge;
                        // When gaugetype is absent the gauge keeps its previous type, which is
                        // Linear from the constructor.
                        if (value["gaugetype"] != null) {
                            gaugetype = (string)value["gaugetype"];
                            if (gaugetype == "circular") {
                                gauge = GaugeType.Circular;
                                // A fresh blank canvas for DrawCircularGauge, so the dial is not
                                // painted onto a shared resource image.
                                this.img_bg = new Bitmap(48, 48);
                            } else if (gaugetype == "gradientlinear") {
                                gauge = GaugeType.GradientLinear;
                            } else {
                                gauge = GaugeType.Linear;
                            }
                        }
                        // Cursor, orientation and height apply only to bar gauges. These values
                        // are compared case-insensitively, unlike showas.
                        if (gauge != GaugeType.Circular) {
                            if (value["withcursor"] != null) {
                                withcursor = (string)value["withcursor"];
                                show_cursor = (withcursor.ToLower() == "yes");
                            }
                            if (value["orientation"] != null) {
                                orientation = (string)value["orientation"];
                                // Any value other than "horizontal" makes the bar vertical.
                                is_horizontal = (orientation.ToLower() == "horizontal");
                            }
                            if (value["height"] != null) {
                                height = (string)value["height"];
                                // Because every exception is caught, a height that is not numeric
                                // or is too large falls back to 100.
                                try {
                                    this.gauge_height = Int32.Parse(height);
                                } catch (Exception) {
                                    this.gauge_height = 100;
                                }
                            }
                        }
                    } else {
                        myDisplay = NumericDisplay.Field;
                    }
                    rotary.BackgroundImage = img_bg;
                }
                // Cursor images matter only for the knob: "switch" picks the switch image and any
                // other value picks the dot.
                if (myDisplay == NumericDisplay.Button) {
                    if (value["cursor"] != null) {
                        cursor = (string)value["cursor"];
                        if (cursor == "switch") {
                            this.img_cursor = (Image)rm.GetObject("rotary_button_cursor");
                        } else {
                            this.img_cursor = (Image)rm.GetObject("rotary_button_dot");
                        }
                        rotary.Image = img_cursor;
                    }
                }
                // LimitsOn is reset on every call and set again only when both mini and maxi are
                // given.
                LimitsOn = false;

                if (value["mini"] != null) {
                    // Parsed with FormatInfo, so mini must use '.' as decimal separator. Parse
                    // errors are not caught here. The TrackBar gets the value truncated to an
                    // integer.
                    minVal = Decimal.Parse((string)value["mini"], NumericInput.FormatInfo);
                    bar.Minimum = Decimal.ToInt32(minVal);
                    updw.Minimum = minVal;
                    if (value["maxi"] != null) LimitsOn = true;
                }
                if (value["maxi"] != null) {
                    maxVal = Decimal.Parse((string)value["maxi"], NumericInput.FormatInfo);
                    bar.Maximum = Decimal.ToInt32(maxVal);
                    updw.Maximum = maxVal;
                }
                // Gauge mode needs both limits, so it is demoted to Field before any gauge drawing
                // is set up.
                if ((!LimitsOn) && (myDisplay == NumericDisplay.Gauge)) this.myDisplay = NumericDisplay.Field;
                if (myDisplay == NumericDisplay.Gauge) {
                    if (gauge == GaugeType.GradientLinear) {
                        // Cleared first so that a missing or one-colour list falls through to the
                        // green-to-red default below.
                        gaugeblend = null;
                        if (value["colors"] != null) {
                            colors = (string)value["colors"];
                            BuildGradient(colors);
                        }
                        if (gaugeblend == null) {
                            gaugeblend = new ColorBlend(2);
                            gaugeblend.Colors[0] = Color.Green;
                            gaugeblend.Colors[1] = Color.Red;
                            gaugeblend.Positions[0] = 0.0f;
                            gaugeblend.Positions[1] = 1.0f;
                        }
                    } else {
                        red_pen = new SolidBrush(Color.Red);
                        normal_pen = new SolidBrush(Color.Green);
                        if (value["redzone"] != null) {
                            redzone = (string)value["redzone"];
                            try {
                                // Maps the redzone value onto the 270 degree sweep. Example: range
                                // 0..100 and redzone 75 give 202.5. Text that cannot be parsed
                                // gives no red zone.
                                redzone_angle = (float)((270 * ((double)float.Parse(redzone) - (float)minVal)) / ((float)maxVal - (float)minVal));
                            } catch (FormatException) {
                                redzone_angle = 0;
                            }
                        } else {
                            redzone_angle = 0;
                        }
                        if (gauge == GaugeType.Circular) {
                            // The dial is painted once here from the current limits and red zone.
                            DrawCircularGauge();
                        }
                    }
                }
                // Ticks at one tenth of the slider range, with a minimum spacing of 1. Example:
                // 0..100 gives 10, and 0..5 gives 0, which becomes 1.
                bar.TickFrequency = (bar.Maximum - bar.Minimum) / 10;
                if (bar.TickFrequency < 1) bar.TickFrequency = 1;

                if (value["step"] != null) {
                    int p;

                    step = Decimal.Parse((string)value["step"], NumericInput.FormatInfo);

                    if (step > noStep) {
                        updw.Increment = step;
                        dt = 1;
                        p = 0;
                        // Counts the decimal places of step. Example: 0.25 is not a multiple of 1
                        // or 0.1 but is of 0.01, so precision is 2; a step of 5 gives 0.
                        while (step % dt != 0) {
                            dt = dt / ten;
                            p++;
                        }
                        precision = p;
                    } else {
                        // For a zero or negative step, the arrows move by 1 while step and
                        // precision keep the values they had.
                        updw.Increment = defaultIncrement;
                    }
                    // Holding an arrow speeds it up: after 3 seconds each tick moves twice the
                    // increment, after 10 seconds ten times.
                    decimal pgap = updw.Increment * two;
                    updw.Accelerations.Add(new NumericUpDownAcceleration(3, pgap));
                    decimal Mgap = updw.Increment * ten;
                    updw.Accelerations.Add(new NumericUpDownAcceleration(10, Mgap));
                }
                this.RefreshControl();
            }
        }

        /// <summary>
        /// The tool type corresponding to this handler
        /// </summary>
        public override DataToolTypes Type {
            get {
                return DataToolTypes.CMN_Numeric;
            }
        }

        /// <summary>
        /// Current value
        /// </summary>
        public override string Value {
            get {
                string sb;

                // In hex mode the value is cast to int. Example: 255 gives "0xFF" and -1 gives
                // "0xFFFFFFFF".
                if (myDisplay == NumericDisplay.Hexadecimal) {
                    int p = (int)curVal;
                    sb = "0x" + p.ToString("X");
                } else {
                    sb = curVal.ToString(FormatInfo);
                }
                return sb;
            }
            set {
                decimal dt;

                dt = default(decimal);

                // Null or empty input leaves the value unchanged.
                if (String.IsNullOrEmpty(value)) {
                    return;
                }
                try {
                    if (myDisplay == NumericDisplay.Hexadecimal) {
                        // The "0x" prefix is optional, and only lower-case x is stripped. The
                        // parse yields an Int32, so "FFFFFFFF" reads as -1.
                        if (value.StartsWith("0x")) value = value.Substring(2);
                        dt = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                    } else {
                        dt = Decimal.Parse(value, NumericInput.FormatInfo);
                    }
                } catch (FormatException) {
                    // Input that cannot be parsed, or that is too large, keeps the current value.
                    // The rest of the setter still runs and puts that value back in the field.
                    dt = curVal;
                } catch (OverflowException) {
                    dt = curVal;
                }
                // Cleared so the NumericUpDown assignment below does not raise a re-entrant update
                // through UpDwnValueChanged.
                userchange = false;
                try {
                    // NumericUpDown rejects values outside its Minimum..Maximum, and this serves
                    // as the range check. Example: with limits 0..10, input "12" keeps the old
                    // value. No step snapping happens here.
                    updw.Value = dt;
                } catch (ArgumentOutOfRangeException) {
                    dt = curVal;
                }
                curVal = dt;
                if (myDisplay == NumericDisplay.Hexadecimal) {
                    int p = (int)curVal;
                    myField.Text = "0x" + p.ToString("X");
                } else {
                    myField.Text = curVal.ToString(FormatInfo);
                }
                // Turned back on before the slider is moved, so BarValueChanged handles that
                // change.
                userchange = true;
                if (myDisplay == NumericDisplay.Slider) {
                    // The slider takes the integer part only. Example: 3.7 moves it to 3.
                    bar.Value = (int)dt;
                } else if (myDisplay == NumericDisplay.Button) {
                    RotateCursor();
                } else if ((myDisplay == NumericDisplay.Gauge) && (gauge != GaugeType.Circular)) {
                    BarRenderer(null, null);
                } else if ((myDisplay == NumericDisplay.Gauge) && (gauge == GaugeType.Circular)) {
                    this.RotateCursor();
                }
            }
        }

        /// <summary>
        /// Returns the appropriate control embedded into a panel, to be stored in a table layout
        /// </summary>
        public override Control FormControl {
            get {
                Control c;

                if (IsReadOnly) {
                    // The label receives a copy of the field text made at the moment this property
                    // is read.
                    lbl.Text = myField.Text;
                    c = lbl;
                } else {
                    c = pnl;
                }
                return c;
            }
        }

        /// <summary>
        /// Pointer to the bitmap handler 
        /// Useful to inject parameter as a bitmap
        /// </summary>
        public override BitmapHandler DrawHandler {
            get {
                return my_hdl;
            }
        }

        /// <summary>
        /// Duplicates a given object
        /// </summary>
        public override Object Clone() {
            // The new instance starts from constructor defaults, and then only the members set
            // below are copied.
            NumericInput pb = new NumericInput();
            pb.maxVal = maxVal;
            pb.minVal = minVal;
            pb.curVal = curVal;
            pb.step = step;
            pb.LimitsOn = LimitsOn;
            pb.myDisplay = myDisplay;
            // This re-applies the XML attributes, which may run options and reset display and
            // limits over the fields copied above. The value text is copied after it.
            pb.XmlDefinition = myDef;
            pb.Undefined = Undefined;
            pb.DisplayOnly = IsReadOnly;
            pb.Mandatory = Mandatory;
            pb.Value = myField.Text;
            // Strings are cloned only when present, so null names, descriptions and hints stay
            // null.
            if (myName != null) pb.myName = (string)myName.Clone();
            if (myDescr != null) pb.myDescr = (string)myDescr.Clone();
            if (myHint != null) pb.myHint = (string)myHint.Clone();
            pb.myType = myType;
            pb.myMenu = myMenu;
            pb.myDef = myDef;
            return pb;
        }

        /// <summary>
        /// Update a value from a given XmlNode
        /// </summary>
        /// <param name="item">XmlNode containing data</param>
        public override void RestoreValueFromItem(XmlNode item) {
            if (item == null) return;
            if (item.Attributes == null) return;
            // The value is looked up under an attribute named after this parameter. A missing
            // node, attribute list or attribute leaves the value unchanged.
            if (item.Attributes[myName] == null) return;
            this.Value = item.Attributes[myName].Value;
        }
    }
}
