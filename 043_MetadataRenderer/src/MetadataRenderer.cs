/*
 * Draws one frame's analytics metadata onto a WPF DrawingContext: lines, regions, speed gates,
 * detection boxes, track paths, their captions and a block of status text. Shape positions arrive
 * normalized to 0..1 and are multiplied by the frame width and height at drawing time. Render
 * holds a lock and builds one frozen DrawingGroup for all shapes, with tracks clipped away from
 * the boxes and the frame dimmed outside them. It then draws captions, box labels and the text
 * block straight onto the context, so they sit on top. Glyph data and localized caption strings
 * are cached in per-instance dictionaries that are only reached from inside that lock.
 */
using MetadataRenderer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using UtilsCommon;

namespace MetadataRenderer
{
    public class MetadataRenderer
    {
        /// <summary>
        /// Height in pixels reserved at the top for the channel title; RenderInfoOverlay starts the
        /// text block this far down, less yShift.
        /// </summary>
        private const double ChannelNameTitleHeight = 18.5;

        /// <summary>
        /// Alpha-60 black laid over everything outside the detection boxes, so the boxes stand out
        /// as the only undimmed areas.
        /// </summary>
        private static readonly SolidColorBrush OverlayBrush = new SolidColorBrush(Color.FromArgb(60, 0, 0, 0));

        /// <summary>
        /// Half-transparent black behind each caption; DrawCaptions paints it before the caption
        /// glyphs.
        /// </summary>
        private static readonly SolidColorBrush CaptionBackgroundBrush = new SolidColorBrush(Color.FromArgb(127, 0, 0, 0));

        /// <summary>
        /// Half-transparent black behind the status text block drawn by DrawText.
        /// </summary>
        private static readonly SolidColorBrush TextBackgroundBrush = new SolidColorBrush(Color.FromArgb(127, 0, 0, 0));

        /// <summary>
        /// Pen with no brush set, passed for the overlay drawing so the dimmed area gets no
        /// outline.
        /// </summary>
        private static readonly Pen EmptyPen = new Pen();

        /// <summary>
        /// Guards the whole of Render; the two cache dictionaries and _lastElapsed are not safe for
        /// concurrent use without it.
        /// </summary>
        private readonly object _sync = new object();
        private byte _alpha = 127;
        private byte _alphaCaptions = 127;
        private readonly BrushesResource _brushes = new BrushesResource();
        private readonly PensResources _pens = new PensResources();
        private readonly FontResources _fonts = new FontResources();
        /// <summary>
        /// Maps a box caption to the string found under that key in the application resources, or
        /// to the caption itself when no resource exists; filled lazily by DrawRectangle.
        /// </summary>
        private readonly Dictionary<string, string> _localeMap = new Dictionary<string, string>();
        /// <summary>
        /// Per-text list of glyph indices and widths used by DrawCaptions, so a repeated caption
        /// string is converted once per instance.
        /// </summary>
        private readonly Dictionary<string, List<CharInfo>> _charInfoCache = new Dictionary<string, List<CharInfo>>();

        /// <summary>
        /// Receives the message of any exception thrown while drawing, since Render swallows it.
        /// </summary>
        private string _lastElapsed = string.Empty;

        /// <summary>
        /// Pairs a box's frozen outline drawing with its optional label glyph run and the pen's
        /// brush used to color that label.
        /// </summary>
        private sealed class RectangleDrawingInfo
        {
            public GeometryDrawing Rectangle { get; }
            public GlyphRun Info { get; }
            public Brush Brush { get; }

            public RectangleDrawingInfo(GeometryDrawing rect, GlyphRun info, Brush brush)
            {
                Rectangle = rect;
                Info = info;
                Brush = brush;
            }
        }

        /// <summary>
        /// Frozen brushes and pens become read-only, so these static ones can be shared by every
        /// instance and every rendering thread.
        /// </summary>
        static MetadataRenderer()
        {
            OverlayBrush.Freeze();
            CaptionBackgroundBrush.Freeze();
            TextBackgroundBrush.Freeze();
            EmptyPen.Freeze();
        }

        /// <summary>
        /// Width and height are the frame's pixel size and yShift moves the status text up. A null
        /// context or model draws nothing. An exception ends the frame early: calls already issued
        /// to the context stay, and only the message is kept in _lastElapsed.
        /// </summary>
        public void Render(DrawingContext dc, RenderModel metadata, string? fps, double width, double height,
            double yShift, bool captions = true, bool objectClass = true, double mult = 1)
        {
            if (dc == null || metadata == null)
                return;

            lock (_sync)
            {
                try
                {
                    // Shapes go into one frozen group first; the text drawn afterwards lands above
                    // them because later DrawingContext calls paint over earlier ones.
                    DrawingGroup overlayContent = BuildSceneDrawing(metadata, width, height, objectClass);
                    overlayContent.Freeze();
                    dc.DrawDrawing(overlayContent);

                    if (captions)
                    {
                        RenderAllCaptions(metadata, dc, width, height);
                    }

                    // Labels come after captions, so a box label covers a line or region caption
                    // it overlaps.
                    RenderRectangleLabels(metadata, dc, width, height, objectClass);
                    RenderInfoOverlay(metadata, dc, fps, yShift);
                }
                catch (Exception ex)
                {
                    _lastElapsed = ex.Message;
                }
            }
        }

        /// <summary>
        /// Children are painted in the order added: lines, regions, speed gates, boxes, tracks,
        /// then the dimming layer, which lies over all of them outside the boxes.
        /// </summary>
        private DrawingGroup BuildSceneDrawing(RenderModel metadata, double width, double height, bool objectClass)
        {
            DrawingGroup overlayContent = new DrawingGroup();

            // Clipping to the frame stops shapes whose normalized points fall outside 0..1 from
            // drawing past its edges.
            RectangleGeometry clip = new RectangleGeometry(new Rect(0, 0, width, height));
            clip.Freeze();
            overlayContent.ClipGeometry = clip;

            RenderLines(metadata, overlayContent, width, height);
            RenderRegions(metadata, overlayContent, width, height);
            RenderSpeeds(metadata, overlayContent, width, height);

            // The box geometries are reused to cut the exclusion area, so boxes must be built
            // before tracks and overlay.
            var rectPairs = RenderRectangles(metadata, overlayContent, width, height, objectClass);
            Geometry? exclusion = BuildExclusionGeometry(rectPairs, width, height);

            // Paths are clipped to the area outside the boxes, so tracks never cross a detection.
            // When there are no boxes, the paths are drawn without a clip.
            RenderPolylines(metadata, overlayContent, width, height, exclusion);

            if (exclusion != null)
            {
                // The overlay fills the same shape used to clip tracks: the full frame minus the
                // boxes.
                overlayContent.Children.Add(new GeometryDrawing(OverlayBrush, EmptyPen, exclusion));
            }

            return overlayContent;
        }

        private void RenderLines(RenderModel metadata, DrawingGroup dg, double width, double height)
        {
            if (metadata.Lines == null) return;
            foreach (var line in metadata.Lines)
            {
                dg.Children.Add(DrawLine(line, width, height));
            }
        }

        private void RenderRegions(RenderModel metadata, DrawingGroup dg, double width, double height)
        {
            if (metadata.Regions == null) return;
            foreach (var region in metadata.Regions)
            {
                dg.Children.Add(DrawPath(region, true, width, height, true, false));
            }
        }

        private void RenderSpeeds(RenderModel metadata, DrawingGroup dg, double width, double height)
        {
            if (metadata.Speeds == null) return;
            foreach (var speed in metadata.Speeds)
            {
                dg.Children.Add(DrawSpeed(speed, width, height));
            }
        }

        /// <summary>
        /// Builds a drawing per box with DrawRectangle and adds only the outlines here; the label
        /// glyph runs are rebuilt and drawn later by RenderRectangleLabels.
        /// </summary>
        private RectangleDrawingInfo[] RenderRectangles(RenderModel metadata, DrawingGroup dg,
            double width, double height, bool objectClass)
        {
            if (metadata.Rectangles == null) return Array.Empty<RectangleDrawingInfo>();
            var results = metadata.Rectangles.Select(r => DrawRectangle(objectClass, r, width, height)).ToArray();

            foreach (var rectPair in results)
            {
                dg.Children.Add(rectPair.Rectangle);
            }

            return results;
        }

        private void RenderPolylines(RenderModel metadata, DrawingGroup dg, double width, double height,
            Geometry? exclusion)
        {
            // A null exclusion leaves the paths unclipped.
            if (metadata.PolyLines == null) return;

            DrawingGroup dgPolyLines = new DrawingGroup();
            // Tracks with no segments are skipped because DrawPath, with includeStart false, takes
            // the first segment point as its start and would fail on an empty array.
            foreach (var polyLine in metadata.PolyLines.Where(p => p.Segments.Length > 0))
            {
                // Tracks are drawn as open figures starting at their first segment point.
                dgPolyLines.Children.Add(DrawPath(polyLine, false, width, height, false, true));
            }

            dgPolyLines.ClipGeometry = exclusion;
            dgPolyLines.Freeze();
            dg.Children.Add(dgPolyLines);
        }

        /// <summary>
        /// Returns the frame rectangle with every box rectangle removed, or null when there are no
        /// boxes. Example: a 1000x500 frame with one box at (100,100) sized 50x50 yields the frame
        /// minus that square, which both clips the tracks and receives the dimming fill.
        /// </summary>
        private static Geometry? BuildExclusionGeometry(RectangleDrawingInfo[]? rectInfos, double width, double height)
        {
            if (rectInfos == null || rectInfos.Length == 0)
            {
                return null;
            }

            GeometryGroup rectsGroup = new GeometryGroup();
            foreach (RectangleDrawingInfo rectPair in rectInfos)
            {
                rectsGroup.Children.Add(rectPair.Rectangle.Geometry);
            }

            rectsGroup.Freeze();

            RectangleGeometry fullRect = new RectangleGeometry(new Rect(0, 0, width, height));
            fullRect.Freeze();

            CombinedGeometry final = new CombinedGeometry(GeometryCombineMode.Exclude, fullRect, rectsGroup);
            final.Freeze();
            return final;
        }

        /// <summary>
        /// Returns the plain average of the vertices, not the area centroid; a null or empty array
        /// gives (0,0). Example: (0,0), (1,0), (1,1), (0,1) sum to (2,2) and divide by 4 to
        /// (0.5,0.5). Inputs here are normalized, so the result is too.
        /// </summary>
        private static Point GetCenterOfPolygon(Point[] polygon)
        {
            if (polygon == null || polygon.Length == 0) return default;

            double sumX = 0;
            double sumY = 0;

            foreach (var p in polygon)
            {
                sumX += p.X;
                sumY += p.Y;
            }

            return new Point(sumX / polygon.Length, sumY / polygon.Length);
        }

        /// <summary>
        /// Converts text to per-character glyph data through _fonts and memoizes it by exact
        /// string; empty text returns a new, uncached empty list. Callers receive the cached list
        /// itself, so it must not be modified.
        /// </summary>
        private List<CharInfo> GetCharInfos(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new List<CharInfo>();
            }

            if (_charInfoCache.TryGetValue(text, out List<CharInfo>? charInfos))
            {
                return charInfos;
            }

            var result = text.Select(_fonts.Get).ToList();
            _charInfoCache[text] = result;
            return result;
        }

        /// <summary>
        /// Collects one caption anchor per line, speed gate and region in normalized coordinates
        /// and hands them to DrawCaptions; a null collection contributes nothing.
        /// </summary>
        private void RenderAllCaptions(RenderModel metadata, DrawingContext dc, double width, double height)
        {
            // A line's caption sits at the midpoint of P0 and P1.
            var lineCaptions =
                metadata.Lines?.Select(it => new CaptionModel(it.Caption, (it.P1.X + it.P0.X) / 2,
                    (it.P1.Y + it.P0.Y) / 2)).ToArray() ?? Array.Empty<CaptionModel>();
            // A speed gate's caption sits at the average of its four corner points.
            var speedCaptions = metadata.Speeds?.Select(it =>
            {
                Point center =
                    GetCenterOfPolygon(
                    [
                        new Point(it.PFrom0.X, it.PFrom0.Y),
                        new Point(it.PFrom1.X, it.PFrom1.Y),
                        new Point(it.PTo0.X, it.PTo0.Y),
                        new Point(it.PTo1.X, it.PTo1.Y)
                    ]);
                return new CaptionModel(it.Caption, center.X, center.Y);
            }).ToArray() ?? Array.Empty<CaptionModel>();
            // A region's anchor averages a point list built from its Start point together with its
            // segment points.
            var regionCaptions = metadata.Regions?.Select(it =>
            {
                Point center =
                    GetCenterOfPolygon(it.Segments.Select(s => new Point(s.X, s.Y))
                        .StartWith(new[] {new Point(it.Start.X, it.Start.Y)}).ToArray());
                return new CaptionModel(it.Caption, center.X, center.Y);
            }).ToArray() ?? Array.Empty<CaptionModel>();

            var captions = ((CaptionModel[])[.. lineCaptions, .. speedCaptions, .. regionCaptions]).ToArray();

            DrawCaptions(captions, dc, width, height);
        }

        /// <summary>
        /// Blank captions are skipped. Each remaining caption is a 14-pixel-high dark box with
        /// white 10-em glyphs, centered horizontally on its anchor with the box top 12 pixels above
        /// it.
        /// </summary>
        private void DrawCaptions(CaptionModel[] captions, DrawingContext dc, double width, double height)
        {
            foreach (var it in captions.Where(c => !string.IsNullOrWhiteSpace(c.Caption)))
            {
                var x = it.CenterX * width;
                var y = it.CenterY * height;

                var ci = GetCharInfos(it.Caption);
                var widths = ci.Select(c => c.Width).ToArray();
                // Six pixels of padding around the glyph advances: two on the left, set by the
                // baseline origin, and four on the right.
                var totalWidth = widths.Sum() + 6;
                const int h = 14;

                // центрируем и clamp внутри кадра
                var blockX = x - totalWidth / 2;
                var blockY = y - 12;

                // Min is applied before Max, so a caption wider than the frame is pinned to the
                // left edge. Example: width 1000, anchor x 990 and totalWidth 50 give blockX 965,
                // clamped to 950 so the box ends at the right edge.
                blockX = Math.Max(0, Math.Min(blockX, width - totalWidth));
                blockY = Math.Max(0, Math.Min(blockY, height - h));

                // The baseline sits 10 pixels below the box top and 2 pixels in from its left
                // edge, keeping the glyphs inside the 14-pixel box.
                GlyphRun glyphRun = new GlyphRun(
                    glyphTypeface: _fonts.Gtface,
                    bidiLevel: 0,
                    isSideways: false,
                    renderingEmSize: 10,
                    glyphIndices: ci.Select(c => c.GlyphIndex).ToList(),
                    baselineOrigin: new Point(blockX + 2, blockY + 10),
                    advanceWidths: widths,
                    glyphOffsets: null,
                    characters: null,
                    deviceFontName: null,
                    clusterMap: null,
                    caretStops: null,
                    language: null);

                var bg = new Rect(blockX, blockY, totalWidth, h);

                RectangleGeometry rectRg = new RectangleGeometry(bg);
                rectRg.Freeze();
                var gd = new GeometryDrawing(CaptionBackgroundBrush, null, rectRg);
                gd.Freeze();

                // Background first, then glyphs, so the text is not hidden by its own box.
                dc.DrawDrawing(gd);
                dc.DrawGlyphRun(Brushes.White, glyphRun);
            }
        }

        /// <summary>
        /// Calls DrawRectangle again for each box only to get its label; when objectClass is false
        /// no label is built and nothing is drawn. Each label is painted with its pen's brush.
        /// </summary>
        private void RenderRectangleLabels(RenderModel metadata, DrawingContext dc,
            double width, double height, bool objectClass)
        {
            if (metadata.Rectangles == null) return;
            foreach (var rect in metadata.Rectangles)
            {
                var info = DrawRectangle(objectClass, rect, width, height);
                if (info.Info != null) // тут может быть null
                    dc.DrawGlyphRun(info.Brush, info.Info);
            }
        }

        /// <summary>
        /// Prepends the fps string, when given, as an Info-level text line and keeps at most six
        /// model texts, so the block holds up to seven lines.
        /// </summary>
        private void RenderInfoOverlay(RenderModel metadata, DrawingContext dc, string? fps, double yShift)
        {
            // Example: yShift 10 starts the block at y 8.5; yShift 30 would give -11.5, which is
            // clamped to 0.
            double y = ChannelNameTitleHeight - yShift;
            y = Math.Max(0, y);

            RendererTextModel[] arrays = fps != null
                ? [new RendererTextModel(fps, RenderLevels.Info, RenderTypes.Text), ..metadata.Texts.Take(6)]
                : metadata.Texts.Take(6).ToArray();

            DrawText(arrays, dc, 0, y);
        }

        /// <summary>
        /// Blank texts are dropped before numbering, so lines stack every 14 pixels without gaps.
        /// The background is as wide as the widest line plus 6 and is 14 pixels per line plus 4
        /// tall; three lines give a height of 46, and no lines still draw a zero-width box.
        /// </summary>
        private void DrawText(RendererTextModel[] rmtd,
            DrawingContext dc, double x, double y)
        {
            var glyphs = rmtd
                .Where(t => !string.IsNullOrWhiteSpace(t.Caption))
                .Select((t, i) =>
                {
                    List<CharInfo> characters = t.Caption.Select(_fonts.Get).ToList();
                    // Each glyph advance gets 1.2 pixels of extra spacing on top of the font
                    // width.
                    var wid = characters.Select(c => c.Width + 1.2).ToArray();

                    var glyphRun = new GlyphRun(
                        glyphTypeface: _fonts.Gtface,
                        bidiLevel: 0,
                        isSideways: false,
                        renderingEmSize: 12,
                        glyphIndices: characters.Select(c => c.GlyphIndex).ToList(),
                        baselineOrigin: new Point(x + 4, y + 15 + i * 14),
                        advanceWidths: wid,
                        glyphOffsets: null,
                        characters: null,
                        deviceFontName: null,
                        clusterMap: null,
                        caretStops: null,
                        language: null);
                    // Text color comes from the brush resource keyed by the entry's type and
                    // level.
                    return (glyph: glyphRun, width: wid.Sum(), brush: _brushes.GetFor(t.RenderType, t.RenderLevel));
                })
                .ToList();

            var width = glyphs.Count == 0 ? 0 : glyphs.Max(o => o.width) + 6;
            var height = glyphs.Count * 14 + 4;

            var rect = new Rect(x, y, width, height);

            RectangleGeometry rectRg = new RectangleGeometry(rect);
            rectRg.Freeze();
            var gd2 = new GeometryDrawing(TextBackgroundBrush, null, rectRg);
            gd2.Freeze();

            dc.DrawDrawing(gd2);
            glyphs.ForEach(o => { dc.DrawGlyphRun(o.brush, o.glyph); });
        }

        /// <summary>
        /// The text flag decides whether a label glyph run is built; with it off, or with a blank
        /// caption, Info is null. The outline has a transparent fill and the pen chosen by type and
        /// level.
        /// </summary>
        private RectangleDrawingInfo DrawRectangle(bool text,
            RendererRectModel rmtd, double width, double height)
        {
            var ox = rmtd.P0.X * width;
            var oy = rmtd.P0.Y * height;

            var w = rmtd.Size.Width * width;
            var h = rmtd.Size.Height * height;

            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(ox, oy, w, h));
            rectangleGeometry.Freeze();

            var pen = _pens.GetFor(rmtd.RenderType, rmtd.RenderLevel);

            GeometryDrawing rectangle = new GeometryDrawing(Brushes.Transparent, pen, rectangleGeometry);
            rectangle.Freeze();

            GlyphRun glyphRun = null;
            if (text && !string.IsNullOrWhiteSpace(rmtd.Caption))
            {
                // Each caption is looked up as an application resource key once and its string
                // form is stored, falling back to the raw caption.
                if (!_localeMap.ContainsKey(rmtd.Caption))
                    _localeMap[rmtd.Caption] = Application.Current.TryFindResource(rmtd.Caption)?.ToString() ?? rmtd.Caption;

                var characters = _localeMap[rmtd.Caption].Select(_fonts.Get).ToList();
                var wid = characters.Select(c => c.Width + 1.4).ToArray();
                var re = wid.Sum();
                // Centers the label over the box and puts its baseline 3 pixels above the top
                // edge. Example: a box at x 100 with width 80 and a label 40 wide gives offsetX
                // 120.
                var offsetX = ox + w / 2 - re / 2;
                glyphRun = new GlyphRun(
                    glyphTypeface: _fonts.Gtface,
                    bidiLevel: 0,
                    isSideways: false,
                    renderingEmSize: 14,
                    glyphIndices: characters.Select(c => c.GlyphIndex).ToList(),
                    baselineOrigin: new Point(offsetX, oy - 3),
                    advanceWidths: wid,
                    glyphOffsets: null,
                    characters: null,
                    deviceFontName: null,
                    clusterMap: null,
                    caretStops: null,
                    language: null);
            }

            return new RectangleDrawingInfo(rectangle, glyphRun, pen.Brush);
        }

        /// <summary>
        /// Draws a speed gate as two solid lines for the from and to edges, two dashed lines
        /// joining PFrom0 to PTo0 and PFrom1 to PTo1, and optional direction arrows. Coordinates
        /// stay normalized until DrawLine scales them.
        /// </summary>
        private DrawingGroup DrawSpeed(RendererSpeedModel smtd, double width, double height)
        {
            DrawingGroup speeds = new DrawingGroup();
            var line1 = new RendererLineModel(
                Caption: null,
                RenderLevel: smtd.RenderLevel,
                RenderType: RenderTypes.RuleLine,
                smtd.PFrom0,
                smtd.PFrom1);
            var line2 = new RendererLineModel(
                Caption: null,
                RenderLevel: smtd.RenderLevel,
                RenderType: RenderTypes.RuleLine,
                smtd.PTo0,
                smtd.PTo1);

            var line3 = new RendererLineModel(
                Caption: null,
                RenderLevel: smtd.RenderLevel,
                RenderType: RenderTypes.RuleDushLine,
                smtd.PFrom0,
                smtd.PTo0);

            var line4 = new RendererLineModel(
                Caption: null,
                RenderLevel: smtd.RenderLevel,
                RenderType: RenderTypes.RuleDushLine,
                smtd.PFrom1,
                smtd.PTo1);

            speeds.Children.Add(DrawLine(line1, width, height));
            speeds.Children.Add(DrawLine(line2, width, height));
            speeds.Children.Add(DrawLine(line3, width, height));
            speeds.Children.Add(DrawLine(line4, width, height));

            // Arrows are anchored at the midpoint of the from edge and turned by the signed angle
            // between straight up (0,-1) and the PFrom0-to-PFrom1 direction.
            if (smtd.HasLeftDirection || smtd.HasRightDirection)
            {
                var bcx = (smtd.PFrom0.X + smtd.PFrom1.X) / 2;
                var bcy = (smtd.PFrom0.Y + smtd.PFrom1.Y) / 2;

                var p1 = smtd.PFrom1;
                var p0 = smtd.PFrom0;

                Vector v = new Vector(p1.X - p0.X, p1.Y - p0.Y);
                v.Normalize();

                Vector vref = new Vector(0, -1);
                vref.Normalize();

                // Example: a from edge pointing straight up gives 0 degrees; one pointing right,
                // (1,0), gives 90.
                var angle = Vector.AngleBetween(vref, v);

                if (smtd.HasLeftDirection)
                {
                    var tr1 = GetDirectionTriangle(bcx, bcy, angle, smtd.RenderLevel, width, height);
                    speeds.Children.Add(tr1);
                }

                if (smtd.HasRightDirection)
                {
                    // The right arrow is the left arrow turned half a circle, so the two point
                    // opposite ways.
                    var tr2 = GetDirectionTriangle(bcx, bcy, angle + 180, smtd.RenderLevel, width, height);
                    speeds.Children.Add(tr2);
                }
            }

            speeds.Freeze();
            return speeds;
        }

        /// <summary>
        /// Builds a small filled triangle in normalized units to the left of the anchor: tip 0.022
        /// away, base 0.010 away with a half height of 0.020. It is rotated about the anchor first
        /// and then scaled by width and height, so on a non-square frame the rotated triangle
        /// stretches with the frame.
        /// </summary>
        private GeometryDrawing GetDirectionTriangle(double bcx, double bcy, double angle,
            RenderLevels level, double width, double height)
        {
            var x = bcx - 0.022;
            var y = bcy;

            var x1 = bcx - 0.010;
            var y1 = bcy - 0.020;

            var x2 = bcx - 0.010;
            var y2 = bcy + 0.020;

            LineSegment[] lineSegments =
            [
                new LineSegment(new Point(x1, y1), true), new LineSegment(new Point(x2, y2), true)
            ];
            PathFigure figure = new PathFigure(new Point(x, y), lineSegments, true);
            figure.Freeze();
            var rt = new PathGeometry([figure]);

            var tg = new TransformGroup();

            var rotate = new RotateTransform(angle) {CenterX = bcx, CenterY = bcy};
            var scale = new ScaleTransform {ScaleX = width, ScaleY = height};

            tg.Children.Add(rotate);
            tg.Children.Add(scale);
            rt.Transform = tg;
            rt.Freeze();

            // Fill and outline both use the RuleLine resources for the gate's level.
            var drawing = new GeometryDrawing(_brushes.GetFor(RenderTypes.RuleLine, level), _pens.GetFor(RenderTypes.RuleLine, level), rt);
            drawing.Freeze();
            return drawing;
        }

        /// <summary>
        /// Scales the normalized end points to pixels and strokes the line with the pen for its
        /// type and level.
        /// </summary>
        private GeometryDrawing DrawLine(RendererLineModel rmtd, double width, double height,
            double? angle = null)
        {
            var x1 = rmtd.P0.X * width;
            var y1 = rmtd.P0.Y * height;

            var x2 = rmtd.P1.X * width;
            var y2 = rmtd.P1.Y * height;

            LineGeometry line = new LineGeometry(new Point(x1, y1),
                new Point(x2, y2));
            if (angle.HasValue)
            {
                RotateTransform rt = new RotateTransform(angle.Value);
                rt.CenterX = x1 * width;
                rt.CenterY = y1 * height;
                line.Transform = rt;
            }

            line.Freeze();
            GeometryDrawing gd = new GeometryDrawing(Brushes.Transparent,
                _pens.GetFor(rmtd.RenderType, rmtd.RenderLevel), line);
            gd.Freeze();
            return gd;
        }

        /// <summary>
        /// Builds one path figure from the segment points scaled to pixels. With includeStart the
        /// figure starts at the model's Start and every segment point becomes a line target;
        /// without it the first segment point is both the start and the first target. Closed joins
        /// the last point back to the start; regions pass true and tracks false.
        /// </summary>
        private GeometryDrawing DrawPath(RendererPathModel meta, bool closed,
            double width, double height, bool includeStart, bool smooth)
        {
            Point[] points = meta.Segments.Select(it => new Point(it.X * width, it.Y * height)).ToArray();

            if (points.Length < 3)
            {
                smooth = false;
            }

            var lineSegments = points.Select(it =>
            {
                LineSegment ls = new LineSegment(it, true);
                ls.Freeze();
                return ls;
            }).ToArray();

            Point start;
            if (includeStart)
            {
                var startX = meta.Start.X * width;
                var startY = meta.Start.Y * height;
                start = new Point(startX, startY);
            }
            else
            {
                start = points[0];
            }

            PathFigure figure = new PathFigure(start, lineSegments, closed);
            figure.Freeze();
            PathGeometry rt = new PathGeometry([figure]);
            rt.Freeze();

            GeometryDrawing drawing = new GeometryDrawing(_brushes.GetFor(meta.RenderType, meta.RenderLevel),
                _pens.GetFor(meta.RenderType, meta.RenderLevel), rt);
            drawing.Freeze();
            return drawing;
        }
    }
}
