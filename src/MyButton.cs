using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Image button: the bitmap is stretched over the whole control and the text is drawn centred on
/// it. A disabled button draws its text grey.
/// </summary>
public class MyButton : System.Windows.Forms.Control {
    Image image;

    public Image Image {
        get { return image; }
        set {
            image = value;
            Invalidate();
        }
    }

    protected override void OnTextChanged(EventArgs e) {
        base.OnTextChanged(e);
        Invalidate();
    }

    protected override void OnEnabledChanged(EventArgs e) {
        base.OnEnabledChanged(e);
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e) {
        if(image != null) {
            e.Graphics.DrawImage(image, ClientRectangle);
        }
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;
        using(SolidBrush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText)) {
            e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
        }
        base.OnPaint(e);
    }
}
