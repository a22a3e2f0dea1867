namespace MyOE.Data.Messages.Dialog {
public class ShadowHelper {
  private System.Drawing.Bitmap _pageShadowBitmapCache;
  private System.Drawing.Color _shadowColor = System.Drawing.Color.Black;
  private float _shadowOffset = 0.3F;

  public ShadowHelper() {}

  public System.Drawing.Color ShadowColor {
    get {
      return this._shadowColor;
    }
    set {
      this._shadowColor = value;
    }
  }

  public float ShadowOffset {
    get {
      return this._shadowOffset;
    }
    set {
      this._shadowOffset = value;
    }
  }

  /// <summary>This methods draws a shadow with a white background.</summary>
  /// <param name="g"> The graphics object to draw to.</param>
  /// <param name="rect">The rectangle of the page the shadow is drawn behind.</param>
  /// <param name="ratio">The scale of the shadow bitmap relative to the rectangle.</param>
  public void DrawShadow(System.Drawing.Graphics g, System.Drawing.Rectangle rect, int ratio) {
    // The bitmap is built only on the first call, from that call's rect and ratio; later calls
    // with a different size or a changed ShadowColor reuse the old bitmap, stretched.
    if ((this._pageShadowBitmapCache == null)) {
      // Integer division, so rect 300x200 with ratio 10 gives a 32x22 bitmap; the 1-pixel
      // transparent margin lets the stretched edge fade. A ratio of zero throws.
      this._pageShadowBitmapCache = new System.Drawing.Bitmap(((int)((rect.Width / ratio)) + 2), ((int)((rect.Height / ratio)) + 2), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      using (System.Drawing.Graphics drawer = System.Drawing.Graphics.FromImage(this._pageShadowBitmapCache)) {
        drawer.FillRectangle(new System.Drawing.SolidBrush(this.ShadowColor), new System.Drawing.Rectangle(1, 1, (this._pageShadowBitmapCache.Width - 2), (this._pageShadowBitmapCache.Height - 2)));
      }
    }
    {
      System.Drawing.Rectangle realRect = rect;
      // With offset 0.3 and ratio 10, the shadow starts 3 pixels up and left and grows 17 pixels,
      // reaching 14 past the right and bottom.
      realRect.Offset(((int)(-(this.ShadowOffset * ratio))), ((int)(-(this.ShadowOffset * ratio))));
      realRect.Width = (realRect.Width + ((int)((ratio * (2 - this.ShadowOffset)))));
      realRect.Height = (realRect.Height + ((int)((ratio * (2 - this.ShadowOffset)))));
      g.DrawImage(this._pageShadowBitmapCache, realRect);
      // The page is filled after the shadow so it covers the shadow's centre.
      g.FillRectangle(System.Drawing.Brushes.White, rect);
      g.DrawRectangle(System.Drawing.Pens.Black, rect);
    }
  }
}
}
