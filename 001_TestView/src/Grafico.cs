/*
 * Draws a voltage-versus-time chart as a Windows Forms control, painting everything into an
 * offscreen bitmap and then copying that bitmap onto the control. The public properties hold the
 * axis ranges, grid counts, threshold values, colours and the two point series, and each paint
 * pass reads them afresh. OnPaint hands its Graphics to Desenha, which first resizes the control
 * so the plot area splits into whole cells, then draws the background, grid, reference line, axis
 * names, scales and curves in that order. Refresh, OnResize and the colour setters all lead back
 * to a repaint through Refresh, which sets the flag that lets Desenha draw.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;


namespace TestView
{
    /// <summary>Display graphic, and handle changes in the graphic</summary>
    [ToolboxBitmap(typeof(Grafico), "grafico.ico")]
    [DefaultEvent("")]
    [Description("Display graphic with colors")]
    public class Grafico : Control
    {
        /// <summary>
        /// Bitmap of the last paint; Desenha replaces it each pass and then publishes it through
        /// GetBitmap.
        /// </summary>
        private Bitmap _graficoBitmap;
        private IContainer components;
        /// <summary>
        /// Desenha returns after its resize step while this is false; Refresh sets it back to true
        /// before each repaint.
        /// </summary>
        private bool _drawBackground = true;

        /// <summary>
        /// Background palettes chosen in Desenha; Custom keeps the control's own BackColor and
        /// ForeColor instead of a fixed pair.
        /// </summary>
        public enum Cor_Grafico
        {
            Black = 0,
            Red,
            Green,
            Blue,
            Yellow,
            Violet,
            Magenta,
            Gray,
            White,
            Custom
        }

        /// <summary>default constructor</summary>
        public Grafico()
        {
            // The defaults make a 15 by 9 grid: X runs 0 to 15 in steps of 1 and Y runs 6 to 15,
            // so each Y row is worth 1 V.
            CorGrafico = Cor_Grafico.Black;
            HabilitaLinhaReferencia1 = true;
            HabilitaLinhaY = true;
            HabilitaLinhaX = true;
            NomeEixoY = "Tensão [V]";
            NomeEixoX = "Tempo [s]";
            Borda = 50; //Distancia das bordas do quadro
            MinY = 6;
            MaxY = 15;
            MaxX = 15;
            QtdePontosY = 9;
            PassoPontosX = 1;
            QtdePontosX = 15;
            // Defaults put the colour bands at below 9.6 (ruim), below 9.8 (regular), below 10
            // (bom), and everything else (otimo).
            ValorRuimAbaixoDe = 9.6f;
            ValorRegularAte = 9.8f;
            ValorOtimoAte = 12;
            CorLinhaGraficoRuim = Color.Red;
            CorLinhaGraficoRegular = Color.DarkOrange;
            CorLinhaGraficoBom = Color.Gold;
            CorLinhaGraficoOtimo = Color.Lime;
            ValorBomAte = 10;

            InitializeComponent();
            // User paint with double buffering means OnPaint alone draws the control, without a
            // separate background erase.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Holds the bitmap from the most recent Desenha pass and stays null until the first paint.
        /// </summary>
        [Browsable(true), Category("Grafico[Bitmap]"), Description("Pega Bitmap do Grafico Atual")]
        public Bitmap GetBitmap { get; private set; }

        /// <summary>
        /// Picks the background and text colours in Desenha; setting BackColor or ForeColor
        /// switches this to Custom.
        /// </summary>
        [Browsable(true), Category("Grafico[COR]"), Description("Define Padrão de Cores para o Grafico")]
        public Cor_Grafico CorGrafico { get; set; }

        [Browsable(true), Category("Grafico[COR]"), Description("Define Cor para linha otima do Grafico")]
        public Color CorLinhaGraficoOtimo { get; set; }

        [Browsable(true), Category("Grafico[COR]"), Description("Define Cor para linha bom do Grafico")]
        public Color CorLinhaGraficoBom { get; set; }

        [Browsable(true), Category("Grafico[COR]"), Description("Define Cor para linha regular do Grafico")]
        public Color CorLinhaGraficoRegular { get; set; }

        [Browsable(true), Category("Grafico[COR]"), Description("Define Cor para linha ruim do Grafico")]
        public Color CorLinhaGraficoRuim { get; set; }

        /// <summary>
        /// Thresholds are tested with strict less-than in ascending order, so a value equal to a
        /// threshold falls into the next band.
        /// </summary>
        public float ValorOtimoAte { get; set; }
        public float ValorBomAte { get; set; }
        public float ValorRegularAte { get; set; }
        public float ValorRuimAbaixoDe { get; set; }
        /// <summary>
        /// QtdePontosX and QtdePontosY are divisors in Desenha and must be nonzero, or the integer
        /// division throws.
        /// </summary>
        public short QtdePontosX { get; set; }
        public short PassoPontosX { get; set; }
        public short QtdePontosY { get; set; }
        /// <summary>
        /// Pontos1 and Pontos2 need at least QtdePontosX + 1 values, indexed from 0 to QtdePontosX
        /// inclusive; null or empty skips the curve.
        /// </summary>
        public float[] Pontos1 { get; set; }
        public float[] Pontos2 { get; set; }
        public string NomeEixoX { get; set; }
        public string NomeEixoY { get; set; }
        public bool HabilitaLinhaX { get; set; }
        public bool HabilitaLinhaY { get; set; }
        public bool HabilitaLinhaReferencia1 { get; set; }
        public bool HabilitaCoresLinha { get; set; }
        /// <summary>
        /// MaxY must differ from MinY, because their difference is the divisor for the
        /// pixels-per-unit scale.
        /// </summary>
        public int MaxX { get; set; }
        public int MaxY { get; set; }
        public int MinX { get; set; }
        public int MinY { get; set; }
        /// <summary>
        /// Margin in pixels on every side of the plot area, where the labels and axis names are
        /// drawn.
        /// </summary>
        public int Borda { get; set; }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Switching to Custom makes Desenha use this colour instead of a palette colour.
                base.BackColor = value;
                CorGrafico = Cor_Grafico.Custom;
                Refresh();
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // Switching to Custom makes Desenha use this colour instead of a palette colour.
                base.ForeColor = value;
                CorGrafico = Cor_Grafico.Custom;
                Refresh();
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            Desenha(e.Graphics);
        }

        /// <summary>
        /// Renders the whole chart into a fresh bitmap, then copies it to e at the origin.
        /// </summary>
        public void Desenha(Graphics e)
        {
            // Garante o alinhamento da borda do grafico para numeros pares
            this.Height = this.Height - (this.Height % 2);
            // Trims each size down to an even number by dropping the remainder of division by 2.
            this.Width = this.Width - (this.Width % 2);

            //Calcula medida do grafico
            int distCeilX = (ClientSize.Width - 2 * Borda) / QtdePontosX;
            // Cell size uses integer division, so any leftover pixels are dropped; e.g. client
            // width 500 with Borda 50 and 15 cells gives 400 / 15 = 26.
            int distCeilY = (ClientSize.Height - 2 * Borda) / QtdePontosY;
            this.Height = distCeilY * QtdePontosY + Borda * 2;
            // Resizes the control so the plot area is an exact multiple of the cell size: 26 * 15
            // + 100 = 490 wide in the example.
            this.Width = distCeilX * QtdePontosX + Borda * 2;

            if (!_drawBackground)
                return;

            // Passing e makes the bitmap's resolution match that of the target surface.
            _graficoBitmap = new Bitmap(Width, Height, e);

            Graphics g = Graphics.FromImage(_graficoBitmap);

            Color foreColor = base.ForeColor;
            Color backColor = base.BackColor;
            // The Yellow palette pairs its background with Goldenrod text, while the other fixed
            // palettes use White or Black.
            switch (CorGrafico)
            {
                case Cor_Grafico.Black:
                    backColor = Color.Black;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Blue:
                    backColor = Color.Blue;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Gray:
                    backColor = Color.Gray;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Green:
                    backColor = Color.Green;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Magenta:
                    backColor = Color.Magenta;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Red:
                    backColor = Color.Red;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Violet:
                    backColor = Color.Violet;
                    foreColor = Color.White;
                    break;
                case Cor_Grafico.Yellow:
                    backColor = Color.Yellow;
                    foreColor = Color.Goldenrod;
                    break;
                case Cor_Grafico.White:
                    backColor = Color.White;
                    foreColor = Color.Black;
                    break;
                case Cor_Grafico.Custom:
                    backColor = base.BackColor;
                    foreColor = base.ForeColor;
                    break;
            }
            g.FillRectangle(new SolidBrush(backColor), ClientRectangle);

            g.SmoothingMode = SmoothingMode.HighQuality;
            g.PixelOffsetMode = PixelOffsetMode.Default;

            //Linhas verticais da grade do grafico
            if (HabilitaLinhaX)
            {
                // The inclusive bound draws QtdePontosX + 1 lines, one for each cell edge
                // including both outer borders.
                for (int i = 0; i <= QtdePontosX; i++)
                {
                    int x = (distCeilX * i) + Borda;
                    g.DrawLine(new Pen(Color.Silver, 1), x, Borda, x, (distCeilY * QtdePontosY) + Borda);
                }
            }

            //Linhas horizontais da grade do grafico
            if (HabilitaLinhaY)
            {
                for (var i = 0; i <= QtdePontosY; i++)
                {
                    int y = (distCeilY * i) + Borda;
                    g.DrawLine(new Pen(Color.Silver, 1), Borda, y, (distCeilX * QtdePontosX) + Borda, y);
                }
            }

            // Linha de referencia do valor ruim
            if (HabilitaLinhaReferencia1)
            {
                // Clamps the value only from below, so a threshold under MinY is drawn on the
                // bottom edge.
                var valor1 = (ValorRuimAbaixoDe < MinY ? MinY : ValorRuimAbaixoDe);
                // Pixels per Y unit; with height 397, Borda 50 and the 6 to 15 range, z = 297 / 9
                // = 33.
                var z = (Height - 2.0f * Borda) / ((float)MaxY - (float)MinY);

                // Y grows downward, so MaxY - value gives the distance from the top; 9.6 lands at
                // (15 - 9.6) * 33 + 50 + 1 = 229.2.
                PointF point1 = new PointF(Borda, ((MaxY - valor1) * z) + Borda + 1);
                PointF point2 = new PointF((distCeilX * QtdePontosX) + Borda, ((MaxY - valor1) * z) + Borda + 1);

                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                Pen pen = new Pen(HabilitaCoresLinha ? Color.Red : Color.Gray, 2);
                pen.DashStyle = DashStyle.Dot;

                g.DrawLine(pen, point1, point2);
                string label = Math.Round(ValorRuimAbaixoDe, 1).ToString("0.0") + " V";

                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                SizeF labelSize = g.MeasureString(label, this.Font);
                // The label sits right-aligned 2 px from the control's edge and 5 px above the
                // line; its text uses the unclamped threshold.
                g.DrawString(label, Font,
                    new SolidBrush(HabilitaCoresLinha ? Color.Red : Color.Gray), ClientSize.Width - (labelSize.Width + 2),
                    ((MaxY - valor1) * z) + Borda - 5, StringFormat.GenericTypographic);
            }

            //Nomeclatura do eixo X
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

            SizeF sizeX = g.MeasureString(NomeEixoX, this.Font);
            g.ResetTransform();
            // Centred horizontally and placed 2 px above the bottom edge.
            g.DrawString(NomeEixoX, this.Font, new SolidBrush(foreColor), ((ClientSize.Width - sizeX.Width) / 2.0f),
                ClientSize.Height - (sizeX.Height + 2), StringFormat.GenericTypographic);

            //Escala Valores Eixo X
            float divisionX = ((float)MaxX - (float)MinX) / QtdePontosX;
            for (int i = 0; i <= QtdePontosX; i++)
            {
                string label = Math.Round(divisionX * i + MinX, 0).ToString(CultureInfo.InvariantCulture);
                SizeF labelSize = g.MeasureString(label, this.Font);
                g.DrawString(label, Font, new SolidBrush(foreColor),
                    (distCeilX * i + Borda) - (labelSize.Width / 2), ClientSize.Height - Borda + (labelSize.Height / 2), StringFormat.GenericTypographic);
            }

            //Nomeclatura do eixo Y
            SizeF sizeY = g.MeasureString(NomeEixoY, this.Font);
            // After a -90 degree rotation, negative x moves down the control and y moves right, so
            // the text reads bottom to top.
            g.RotateTransform(-90);
            // The x value -(height + text width) / 2 centres the text vertically, and y = 2 keeps
            // it 2 px from the left edge.
            g.DrawString(NomeEixoY, Font, new SolidBrush(foreColor), -((ClientSize.Height + sizeY.Width) / 2), 2, StringFormat.GenericTypographic);
            g.ResetTransform();

            //Escala Valores Eixo Y
            float divisionY = ((float)MaxY - (float)MinY) / QtdePontosY;
            // Counting down while placing at row QtdePontosY - i puts MaxY on the top grid line
            // and MinY on the bottom one.
            for (int i = QtdePontosY; i >= 0; i--)
            {
                string label = Math.Round(divisionY * i + MinY, 1).ToString("0.0");
                SizeF labelSize = g.MeasureString(label, Font);
                // Labels are right-aligned 2 px left of the plot area and vertically centred on
                // their grid lines.
                g.DrawString(label, Font, new SolidBrush(foreColor), (Borda - labelSize.Width) - 2,
                    (distCeilY * (QtdePontosY - i)) + Borda - (labelSize.Height / 2), StringFormat.GenericTypographic);
            }

            //Texto superior Tensão Lida
            SizeF label1Size = g.MeasureString("Tensão Lida [V]", this.Font);
            g.ResetTransform();
            g.DrawString("Tensão Lida [V]", Font, new SolidBrush(foreColor), ((ClientSize.Width - label1Size.Width) / 2), label1Size.Height / 5,
                StringFormat.GenericTypographic);

            //Escala superior dos valores lidos
            if (Pontos1 != null && Pontos1.Length > 0)
            {
                for (int i = 0; i <= QtdePontosX; i++)
                {
                    // The two end values show two decimals and the values between show one.
                    string label = (i == 0 || i == QtdePontosX) ? Math.Round(Pontos1[i], 2).ToString("0.00") : Math.Round(Pontos1[i], 1).ToString("0.0");

                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    SizeF labelSize1 = g.MeasureString(label, Font);
                    g.DrawString(label, Font, new SolidBrush(foreColor),
                        (distCeilX * i + Borda) - (labelSize1.Width / 2.0f), 1.1f * labelSize1.Height, StringFormat.GenericTypographic);

                    // A short tick joins each top label to the plot area's top border.
                    if (HabilitaLinhaX)
                    {
                        g.PixelOffsetMode = PixelOffsetMode.Default;
                        float x = (distCeilX * i + Borda);
                        g.DrawLine(new Pen(Color.Silver, 2), x, Borda - labelSize1.Height * 0.8f, x, Borda);
                    }
                }
            }

            //Curva dos valores de Pontos1
            if (Pontos1 != null && Pontos1.Length > 0)
            {
                // Draws QtdePontosX segments, each joining point i to point i + 1.
                for (int i = 0; i < QtdePontosX; i++)
                {
                    // Points are clamped into the MinY to MaxY range so the curve never leaves the
                    // plot area.
                    float valor1 = Pontos1[i] > MaxY ? MaxY : Pontos1[i] < MinY ? MinY : Pontos1[i];
                    float valor2 = Pontos1[i + 1] > MaxY ? MaxY : Pontos1[i + 1] < MinY ? MinY : Pontos1[i + 1];
                    float z = (Height - 2.0f * Borda) / ((float)MaxY - (float)MinY);

                    PointF point1 = new PointF((i * distCeilX) + Borda, ((MaxY - valor1) * z) + Borda);
                    PointF point2 = new PointF(((i + 1) * distCeilX) + Borda, ((MaxY - valor2) * z) + Borda);

                    // The band is chosen from the segment's end point before clamping; with the
                    // defaults a value of 9.7 fails < 9.6, passes < 9.8, and gets the regular
                    // colour.
                    Pen pen = HabilitaCoresLinha
                        ? (Pontos1[i + 1] < ValorRuimAbaixoDe
                            ? new Pen(CorLinhaGraficoRuim, 2)
                            : Pontos1[i + 1] < ValorRegularAte
                                ? new Pen(CorLinhaGraficoRegular, 2)
                                : Pontos1[i + 1] < ValorBomAte
                                    ? new Pen(CorLinhaGraficoBom, 2)
                                    : new Pen(CorLinhaGraficoOtimo, 2))
                        : new Pen(foreColor, 2);

                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.DrawLine(pen, point1, point2);
                    // A 6 by 6 square is centred on each end point, so interior points are filled
                    // twice by neighbouring segments.
                    g.FillRectangle(new SolidBrush(pen.Color), point1.X - 3, point1.Y - 3, 6, 6);
                    g.FillRectangle(new SolidBrush(pen.Color), point2.X - 3, point2.Y - 3, 6, 6);
                }
            }

            //Curva tracejada dos valores de Pontos2
            if (Pontos2 != null && Pontos2.Length > 0)
            {
                // Same geometry and colour bands as Pontos1, but drawn with a dashed pen and
                // anti-aliasing.
                for (int i = 0; i < QtdePontosX; i++)
                {
                    float valor1 = Pontos2[i] > MaxY ? MaxY : Pontos2[i] < MinY ? MinY : Pontos2[i];
                    float valor2 = Pontos2[i + 1] > MaxY ? MaxY : Pontos2[i + 1] < MinY ? MinY : Pontos2[i + 1];
                    float z = (Height - 2.0f * Borda) / ((float)MaxY - (float)MinY);

                    PointF point1 = new PointF((i * distCeilX) + Borda, ((MaxY - valor1) * z) + Borda);
                    PointF point2 = new PointF(((i + 1) * distCeilX) + Borda, ((MaxY - valor2) * z) + Borda);

                    Pen pen = HabilitaCoresLinha
                    ? (Pontos2[i + 1] < ValorRuimAbaixoDe
                        ? new Pen(CorLinhaGraficoRuim, 2)
                        : Pontos2[i + 1] < ValorRegularAte
                            ? new Pen(CorLinhaGraficoRegular, 2)
                            : Pontos2[i + 1] < ValorBomAte
                                ? new Pen(CorLinhaGraficoBom, 2)
                                : new Pen(CorLinhaGraficoOtimo, 2))
                    : new Pen(foreColor, 2);

                    pen.DashStyle = DashStyle.Dash;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.DrawLine(pen, point1, point2);
                    g.FillRectangle(new SolidBrush(pen.Color), point1.X - 3, point1.Y - 3, 6, 6);
                    g.FillRectangle(new SolidBrush(pen.Color), point2.X - 3, point2.Y - 3, 6, 6);
                }
            }

            // The bitmap's Graphics is released before the bitmap is drawn to the surface and
            // exposed through GetBitmap.
            g.Dispose();
            e.DrawImageUnscaled(_graficoBitmap, 0, 0);
            GetBitmap = _graficoBitmap;

        }

        /// <summary>
        /// Sets the draw flag so that the repaint requested by base.Refresh renders the full chart.
        /// </summary>
        public override void Refresh()
        {
            _drawBackground = true;
            base.Refresh();
        }

        protected override void OnResize(EventArgs e)
        {
            // Repaints before base.OnResize raises the Resize event.
            Refresh();
            base.OnResize(e);
        }

        protected override void Dispose(bool disposing)
        {

            // Disposes the container made in InitializeComponent only during an explicit Dispose,
            // not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

        }

        #region Component Designer generated code

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
