/*
 * Turns a parsed drawing model into one Direct2D geometry and strokes it onto a render target. The
 * public CreateGeometry checks its inputs and starts a recursive walk of the model's entity
 * container at zero offset and unit scale. The private overload hands each arc, ellipse, circle,
 * polyline and line to its per-type builder. It expands block inserts into a grid of offset,
 * scaled and rotated copies by recursing into the block's own container, and merges all parts into
 * one geometry group. Render then draws that group with a caller-supplied brush, line width and
 * antialias mode. Both stages log exceptions and return null or nothing rather than throwing.
 */
namespace Ixmebex.Dxf
{
    using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
    using Ixmebex.Helpers;
    using Ixmebex.UI;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Holds no instance state, so one instance can serve any number of models; the static colour
    /// table and brush array are shared by every user of the class.
    /// </summary>
    public class DxfRender
    {
        /// <summary>
        /// Starts as null and is never filled by this class, so code that indexes it must first
        /// assign an array.
        /// </summary>
        public static Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Brush[] Brushes = null;

        /// <summary>
        /// A public, static, non-readonly table of 256 colours at positions 0 through 255, matching
        /// the numbering in the trailing comments. Entries 0 to 7 pass an explicit alpha of 1; the
        /// rest use the three-component constructor. Because the field is writable, replacing the
        /// array or one of its entries changes the colours for every caller at once.
        /// </summary>
        public static ColorF[] Colors = new[] {
            new ColorF(1f, 1f, 1f, 1.00f), //  0 - White
            new ColorF(1f, 0f, 0f, 1.00f), //  1 - Red
            new ColorF(1f, 1f, 0f, 1.00f), //  2 - Yellow
            new ColorF(0f, 1f, 0f, 1.00f), //  3 - Green
            new ColorF(0f, 1f, 1f, 1.00f), //  4 - Cyan
            new ColorF(0f, 0f, 1f, 1.00f), //  5 - Blue
            new ColorF(1f, 0f, 1f, 1.00f), //  6 - Magenta
            new ColorF(1f, 1f, 1f, 1.00f), //  7 - White / Black
            new ColorF(0.50f, 0.50f, 0.50f), //  8 - Dk Grey
            new ColorF(0.75f, 0.75f, 0.75f), //  9 - Lt Grey
            new ColorF(1f, 0f, 0f, 1.00f), // 10 - Red
            new ColorF(1f, 0.50f, 0.50f), // 11 -
            new ColorF(0.65f, 0f, 0f), // 12 -
            new ColorF(0.65f, 0.325f, 0.325f), // 13 -
            new ColorF(0.50f, 0f, 0f), // 14 -
            new ColorF(0.50f, 0.25f, 0.25f), // 15 -
            new ColorF(0.30f, 0f, 0f), // 16 -
            new ColorF(0.30f, 0.15f, 0.15f), // 17 -
            new ColorF(0.15f, 0f, 0f), // 18 -
            new ColorF(0.15f, 0.075f, 0.075f), // 19 -
            new ColorF(1f, 0.25f, 0f), // 20 -
            new ColorF(1f, 0.625f, 0.50f), // 21 -
            new ColorF(0.65f, 0.1625f, 0f), // 22 -
            new ColorF(0.65f, 0.4063f, 0.325f), // 23 -
            new ColorF(0.50f, 0.125f, 0f), // 24 -
            new ColorF(0.50f, 0.3125f, 0.25f), // 25 -
            new ColorF(0.30f, 0.075f, 0f), // 26 -
            new ColorF(0.30f, 0.1875f, 0.15f), // 27 -
            new ColorF(0.15f, 0.0375f, 0f), // 28 -
            new ColorF(0.15f, 0.0938f, 0.075f), // 29 -
            new ColorF(1f, 0.50f, 0f), // 30 - Orange
            new ColorF(1f, 0.75f, 0.50f), // 31 -
            new ColorF(0.65f, 0.325f, 0f), // 32 -
            new ColorF(0.65f, 0.4875f, 0.325f), // 33 -
            new ColorF(0.50f, 0.25f, 0f), // 34 -
            new ColorF(0.50f, 0.375f, 0.25f), // 35 -
            new ColorF(0.30f, 0.15f, 0f), // 36 -
            new ColorF(0.30f, 0.225f, 0.15f), // 37 -
            new ColorF(0.15f, 0.075f, 0f), // 38 -
            new ColorF(0.15f, 0.1125f, 0.075f), // 39 -
            new ColorF(1f, 0.75f, 0f), // 40 -
            new ColorF(1f, 0.875f, 0.50f), // 41 -
            new ColorF(0.65f, 0.4875f, 0f), // 42 -
            new ColorF(0.65f, 0.5688f, 0.325f), // 43 -
            new ColorF(0.50f, 0.375f, 0f), // 44 -
            new ColorF(0.50f, 0.4375f, 0.25f), // 45 -
            new ColorF(0.30f, 0.225f, 0f), // 46 -
            new ColorF(0.30f, 0.2625f, 0.15f), // 47 -
            new ColorF(0.15f, 0.1125f, 0f), // 48 -
            new ColorF(0.15f, 0.1313f, 0.075f), // 49 -
            new ColorF(1f, 1f, 0f), // 50 - Yellow
            new ColorF(1f, 1f, 0.50f), // 51 -
            new ColorF(0.65f, 0.65f, 0f), // 52 -
            new ColorF(0.65f, 0.65f, 0.325f), // 53 -
            new ColorF(0.50f, 0.50f, 0f), // 54 -
            new ColorF(0.50f, 0.50f, 0.25f), // 55 -
            new ColorF(0.30f, 0.30f, 0f), // 56 -
            new ColorF(0.30f, 0.30f, 0.15f), // 57 -
            new ColorF(0.15f, 0.15f, 0f), // 58 -
            new ColorF(0.15f, 0.15f, 0.075f), // 59 -
            new ColorF(0.75f, 1f, 0f), // 60 -
            new ColorF(0.875f, 1f, 0.50f), // 61 -
            new ColorF(0.4875f, 0.65f, 0f), // 62 -
            new ColorF(0.5688f, 0.65f, 0.325f), // 63 -
            new ColorF(0.375f, 0.50f, 0f), // 64 -
            new ColorF(0.4375f, 0.50f, 0.25f), // 65 -
            new ColorF(0.225f, 0.30f, 0f), // 66 -
            new ColorF(0.2625f, 0.30f, 0.15f), // 67 -
            new ColorF(0.1125f, 0.15f, 0f), // 68 -
            new ColorF(0.1313f, 0.15f, 0.075f), // 69 -
            new ColorF(0.50f, 1f, 0f), // 70 -
            new ColorF(0.75f, 1f, 0.50f), // 71 -
            new ColorF(0.325f, 0.65f, 0f), // 72 -
            new ColorF(0.4875f, 0.65f, 0.325f), // 73 -
            new ColorF(0.25f, 0.50f, 0f), // 74 -
            new ColorF(0.375f, 0.50f, 0.25f), // 75 -
            new ColorF(0.15f, 0.30f, 0f), // 76 -
            new ColorF(0.225f, 0.30f, 0.15f), // 77 -
            new ColorF(0.075f, 0.15f, 0f), // 78 -
            new ColorF(0.1125f, 0.15f, 0.075f), // 79 -
            new ColorF(0.25f, 1f, 0f), // 80 -
            new ColorF(0.625f, 1f, 0.50f), // 81 -
            new ColorF(0.1625f, 0.65f, 0f), // 82 -
            new ColorF(0.4063f, 0.65f, 0.325f), // 83 -
            new ColorF(0.125f, 0.50f, 0f), // 84 -
            new ColorF(0.3125f, 0.50f, 0.25f), // 85 -
            new ColorF(0.075f, 0.30f, 0f), // 86 -
            new ColorF(0.1875f, 0.30f, 0.15f), // 87 -
            new ColorF(0.0375f, 0.15f, 0f), // 88 -
            new ColorF(0.0938f, 0.15f, 0.075f), // 89 -
            new ColorF(0f, 1f, 0f), // 90 - Green
            new ColorF(0.50f, 1f, 0.50f), // 91 -
            new ColorF(0f, 0.65f, 0f), // 92 -
            new ColorF(0.325f, 0.65f, 0.325f), // 93 -
            new ColorF(0f, 0.50f, 0f), // 94 -
            new ColorF(0.25f, 0.50f, 0.25f), // 95 -
            new ColorF(0f, 0.30f, 0f), // 96 -
            new ColorF(0.15f, 0.30f, 0.15f), // 97 -
            new ColorF(0f, 0.15f, 0f), // 98 -
            new ColorF(0.075f, 0.15f, 0.075f), // 99 -
            new ColorF(0f, 1f, 0.25f), // 100 -
            new ColorF(0.50f, 1f, 0.625f), // 101 -
            new ColorF(0f, 0.65f, 0.1625f), // 102 -
            new ColorF(0.325f, 0.65f, 0.4063f), // 103 -
            new ColorF(0f, 0.50f, 0.125f), // 104 -
            new ColorF(0.25f, 0.50f, 0.3125f), // 105 -
            new ColorF(0f, 0.30f, 0.075f), // 106 -
            new ColorF(0.15f, 0.30f, 0.1875f), // 107 -
            new ColorF(0f, 0.15f, 0.0375f), // 108 -
            new ColorF(0.075f, 0.15f, 0.0938f), // 109 -
            new ColorF(0f, 1f, 0.50f), // 110 -
            new ColorF(0.50f, 1f, 0.75f), // 111 -
            new ColorF(0f, 0.65f, 0.325f), // 112 -
            new ColorF(0.325f, 0.65f, 0.4875f), // 113 -
            new ColorF(0f, 0.50f, 0.25f), // 114 -
            new ColorF(0.25f, 0.50f, 0.375f), // 115 -
            new ColorF(0f, 0.30f, 0.15f), // 116 -
            new ColorF(0.15f, 0.30f, 0.225f), // 117 -
            new ColorF(0f, 0.15f, 0.075f), // 118 -
            new ColorF(0.075f, 0.15f, 0.1125f), // 119 -
            new ColorF(0f, 1f, 0.75f), // 120 -
            new ColorF(0.50f, 1f, 0.875f), // 121 -
            new ColorF(0f, 0.65f, 0.4875f), // 122 -
            new ColorF(0.325f, 0.65f, 0.5688f), // 123 -
            new ColorF(0f, 0.50f, 0.375f), // 124 -
            new ColorF(0.25f, 0.50f, 0.4375f), // 125 -
            new ColorF(0f, 0.30f, 0.225f), // 126 -
            new ColorF(0.15f, 0.30f, 0.2625f), // 127 -
            new ColorF(0f, 0.15f, 0.1125f), // 128 -
            new ColorF(0.075f, 0.15f, 0.1313f), // 129 -
            new ColorF(0f, 1f, 1f), // 130 - Cyan
            new ColorF(0.50f, 1f, 1f), // 131 -
            new ColorF(0f, 0.65f, 0.65f), // 132 -
            new ColorF(0.325f, 0.65f, 0.65f), // 133 -
            new ColorF(0f, 0.50f, 0.50f), // 134 -
            new ColorF(0.25f, 0.50f, 0.50f), // 135 -
            new ColorF(0f, 0.30f, 0.30f), // 136 -
            new ColorF(0.15f, 0.30f, 0.30f), // 137 -
            new ColorF(0f, 0.15f, 0.15f), // 138 -
            new ColorF(0.075f, 0.15f, 0.15f), // 139 -
            new ColorF(0f, 0.75f, 1f), // 140 -
            new ColorF(0.50f, 0.875f, 1f), // 141 -
            new ColorF(0f, 0.4875f, 0.65f), // 142 -
            new ColorF(0.325f, 0.5688f, 0.65f), // 143 -
            new ColorF(0f, 0.375f, 0.50f), // 144 -
            new ColorF(0.25f, 0.4375f, 0.50f), // 145 -
            new ColorF(0f, 0.225f, 0.30f), // 146 -
            new ColorF(0.15f, 0.2625f, 0.30f), // 147 -
            new ColorF(0f, 0.1125f, 0.15f), // 148 -
            new ColorF(0.075f, 0.1313f, 0.15f), // 149 -
            new ColorF(0f, 0.50f, 1f), // 150 -
            new ColorF(0.50f, 0.75f, 1f), // 151 -
            new ColorF(0f, 0.325f, 0.65f), // 152 -
            new ColorF(0.325f, 0.4875f, 0.65f), // 153 -
            new ColorF(0f, 0.25f, 0.50f), // 154 -
            new ColorF(0.25f, 0.375f, 0.50f), // 155 -
            new ColorF(0f, 0.15f, 0.30f), // 156 -
            new ColorF(0.15f, 0.225f, 0.30f), // 157 -
            new ColorF(0f, 0.075f, 0.15f), // 158 -
            new ColorF(0.075f, 0.1125f, 0.15f), // 159 -
            new ColorF(0f, 0.25f, 1f), // 160 -
            new ColorF(0.50f, 0.625f, 1f), // 161 -
            new ColorF(0f, 0.1625f, 0.65f), // 162 -
            new ColorF(0.325f, 0.4063f, 0.65f), // 163 -
            new ColorF(0f, 0.125f, 0.50f), // 164 -
            new ColorF(0.25f, 0.3125f, 0.50f), // 165 -
            new ColorF(0f, 0.075f, 0.30f), // 166 -
            new ColorF(0.15f, 0.1875f, 0.30f), // 167 -
            new ColorF(0f, 0.0375f, 0.15f), // 168 -
            new ColorF(0.075f, 0.0938f, 0.15f), // 169 -
            new ColorF(0f, 0f, 1f), // 170 - Blue
            new ColorF(0.50f, 0.50f, 1f), // 171 -
            new ColorF(0f, 0f, 0.65f), // 172 -
            new ColorF(0.325f, 0.325f, 0.65f), // 173 -
            new ColorF(0f, 0f, 0.50f), // 174 -
            new ColorF(0.25f, 0.25f, 0.50f), // 175 -
            new ColorF(0f, 0f, 0.30f), // 176 -
            new ColorF(0.15f, 0.15f, 0.30f), // 177 -
            new ColorF(0f, 0f, 0.15f), // 178 -
            new ColorF(0.075f, 0.075f, 0.15f), // 179 -
            new ColorF(0.25f, 0f, 1f), // 180 -
            new ColorF(0.625f, 0.50f, 1f), // 181 -
            new ColorF(0.1625f, 0f, 0.65f), // 182 -
            new ColorF(0.4063f, 0.325f, 0.65f), // 183 -
            new ColorF(0.125f, 0f, 0.50f), // 184 -
            new ColorF(0.3125f, 0.25f, 0.50f), // 185 -
            new ColorF(0.075f, 0f, 0.30f), // 186 -
            new ColorF(0.1875f, 0.15f, 0.30f), // 187 -
            new ColorF(0.0375f, 0f, 0.15f), // 188 -
            new ColorF(0.0938f, 0.075f, 0.15f), // 189 -
            new ColorF(0.50f, 0f, 1f), // 190 -
            new ColorF(0.75f, 0.50f, 1f), // 191 -
            new ColorF(0.325f, 0f, 0.65f), // 192 -
            new ColorF(0.4875f, 0.325f, 0.65f), // 193 -
            new ColorF(0.25f, 0f, 0.50f), // 194 -
            new ColorF(0.375f, 0.25f, 0.50f), // 195 -
            new ColorF(0.15f, 0f, 0.30f), // 196 -
            new ColorF(0.225f, 0.15f, 0.30f), // 197 -
            new ColorF(0.075f, 0f, 0.15f), // 198 -
            new ColorF(0.1125f, 0.075f, 0.15f), // 199 -
            new ColorF(0.75f, 0f, 1f), // 200 -
            new ColorF(0.875f, 0.50f, 1f), // 201 -
            new ColorF(0.4875f, 0f, 0.65f), // 202 -
            new ColorF(0.5688f, 0.325f, 0.65f), // 203 -
            new ColorF(0.375f, 0f, 0.50f), // 204 -
            new ColorF(0.4375f, 0.25f, 0.50f), // 205 -
            new ColorF(0.225f, 0f, 0.30f), // 206 -
            new ColorF(0.2625f, 0.15f, 0.30f), // 207 -
            new ColorF(0.1125f, 0f, 0.15f), // 208 -
            new ColorF(0.1313f, 0.075f, 0.15f), // 209 -
            new ColorF(1f, 0f, 1f), // 210 -
            new ColorF(1f, 0.50f, 1f), // 211 -
            new ColorF(0.65f, 0f, 0.65f), // 212 -
            new ColorF(0.65f, 0.325f, 0.65f), // 213 -
            new ColorF(0.50f, 0f, 0.50f), // 214 -
            new ColorF(0.50f, 0.25f, 0.50f), // 215 -
            new ColorF(0.30f, 0f, 0.30f), // 216 -
            new ColorF(0.30f, 0.15f, 0.30f), // 217 -
            new ColorF(0.15f, 0f, 0.15f), // 218 -
            new ColorF(0.15f, 0.075f, 0.15f), // 219 -
            new ColorF(1f, 0f, 0.75f), // 220 -
            new ColorF(1f, 0.50f, 0.875f), // 221 -
            new ColorF(0.65f, 0f, 0.4875f), // 222 -
            new ColorF(0.65f, 0.325f, 0.5688f), // 223 -
            new ColorF(0.50f, 0f, 0.375f), // 224 -
            new ColorF(0.50f, 0.25f, 0.4375f), // 225 -
            new ColorF(0.30f, 0f, 0.225f), // 226 -
            new ColorF(0.30f, 0.15f, 0.2625f), // 227 -
            new ColorF(0.15f, 0f, 0.1125f), // 228 -
            new ColorF(0.15f, 0.075f, 0.1313f), // 229 -
            new ColorF(1f, 0f, 0.50f), // 230 -
            new ColorF(1f, 0.50f, 0.75f), // 231 -
            new ColorF(0.65f, 0f, 0.325f), // 232 -
            new ColorF(0.65f, 0.325f, 0.4875f), // 233 -
            new ColorF(0.50f, 0f, 0.25f), // 234 -
            new ColorF(0.50f, 0.25f, 0.375f), // 235 -
            new ColorF(0.30f, 0f, 0.15f), // 236 -
            new ColorF(0.30f, 0.15f, 0.225f), // 237 -
            new ColorF(0.15f, 0f, 0.075f), // 238 -
            new ColorF(0.15f, 0.075f, 0.1125f), // 239 -
            new ColorF(1f, 0f, 0.25f), // 240 -
            new ColorF(1f, 0.50f, 0.625f), // 241 -
            new ColorF(0.65f, 0f, 0.1625f), // 242 -
            new ColorF(0.65f, 0.325f, 0.4063f), // 243 -
            new ColorF(0.50f, 0f, 0.125f), // 244 -
            new ColorF(0.50f, 0.25f, 0.3125f), // 245 -
            new ColorF(0.30f, 0f, 0.075f), // 246 -
            new ColorF(0.30f, 0.15f, 0.1875f), // 247 -
            new ColorF(0.15f, 0f, 0.0375f), // 248 -
            new ColorF(0.15f, 0.075f, 0.0938f), // 249 -
            new ColorF(0.33f, 0.33f, 0.33f), // 250 -
            new ColorF(0.464f, 0.464f, 0.464f), // 251 -
            new ColorF(0.598f, 0.598f, 0.598f), // 252 -
            new ColorF(0.732f, 0.732f, 0.732f), // 253 -
            new ColorF(0.866f, 0.866f, 0.866f), // 254 -
            new ColorF(1f, 1f, 1f), // 255 - White / Black
        };

        /// <summary>
        /// Nothing to set up; each method works only from its arguments.
        /// </summary>
        public DxfRender()
        {
        }

        /// <summary>
        /// Strokes a prebuilt geometry, such as the result of CreateGeometry, onto the target. The
        /// call has to fall between the target's BeginDraw and EndDraw, which the caller brackets;
        /// this method does neither.
        /// </summary>
        public void Render(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory d2DFactory, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry geometry, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Brush brush, float lineWidth, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.AntiAliasMode mode)
        {
            // A missing factory, target or geometry makes the call a silent no-op, which covers
            // the null that CreateGeometry returns for an empty or failed model. The brush is not
            // checked here.
            if (d2DFactory == null || renderTarget == null || geometry == null)
                return;

            try
            {
                // In Direct2D a DPI of zero on both axes selects the system default, so every draw
                // resets the target's DPI and overrides any value the caller set earlier.
                renderTarget.Dpi = new DpiF(0, 0);
                // The antialias mode stays on the target after this call returns and so also
                // applies to whatever the caller draws next.
                renderTarget.AntiAliasMode = mode;
                // Only the outline is stroked, never filled; lineWidth is in the target's own
                // units and is not scaled by the model's units or by any insert scale.
                renderTarget.DrawGeometry(geometry, brush, lineWidth);
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so the caller cannot tell a failed draw from
                // a successful one.
                WindowsEvent.Log(exception);
            }
        }

        /// <summary>
        /// Builds the geometry for a whole model. It returns null when the factory, model or entity
        /// container is missing, when the container yields no drawable parts, or when building
        /// throws. A non-null result is a new geometry that the caller owns and should dispose.
        /// </summary>
        public Geometry CreateGeometry(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory d2DFactory, DxfModel model)
        {
            if (d2DFactory == null || model == null)
                return null;

            DxfModel dxfModel = model;

            if (dxfModel == null)
                return null;

            // A model with no entity container has nothing to draw, so null is returned instead of
            // walking an empty tree.
            if (dxfModel.EntityContainer == null)
                return null;

            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry geometry = null;

            try
            {
                // The root level starts with no offset and a scale of 1 on both axes, so entity
                // coordinates pass through unchanged. The model's units are handed down unchanged
                // to every nested level.
                geometry = this.CreateGeometry(d2DFactory, dxfModel.EntityContainer, 0, 0, 1, 1, model.Units);
            }
            catch (Exception exception)
            {
                // On failure the exception is logged and geometry stays null.
                WindowsEvent.Log(exception);
            }

            return geometry;
        }

        /// <summary>
        /// Builds one geometry for every entity in a container and places it by the given offset
        /// and scale. Block inserts re-enter this method with their own offset and scale, so a
        /// drawing with nested blocks becomes a tree of geometry groups. Returns null when nothing
        /// drawable is found.
        /// </summary>
        private Geometry CreateGeometry(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory d2DFactory, DL_EntityContainer container, double xOffset, double yOffset, double xScale, double yScale, Unit modelUnits)
        {
            Geometry geometry = null;

            try
            {
                // Collects the parts built at this level. Each part is owned here until the group
                // is created and the part is disposed.
                List<Geometry> geometries = new List<Geometry>();

                // The type tests below run in a fixed order and the first match wins, so an entity
                // that casts to more than one of these types is handled by the earliest branch.
                foreach (DL_Entity entity in container)
                {
                    Geometry g = null;

                    DL_ArcData arc = entity as DL_ArcData;
                    DL_EllipseData ellipse = entity as DL_EllipseData;
                    DL_CircleData circle = entity as DL_CircleData;
                    DL_PolylineData polyline = entity as DL_PolylineData;
                    DL_LineData line = entity as DL_LineData;
                    DL_MTextData mtext = entity as DL_MTextData;
                    DL_TextData text = entity as DL_TextData;
                    DL_InsertData insert = entity as DL_InsertData;

                    // Every per-type builder gets the same offset, scale and units as this level.
                    // A null result means the builder made nothing, and it is left out of the
                    // group.
                    if (arc != null)
                    {
                        g = DxfArc.CreateGeometry(d2DFactory, arc, xOffset, yOffset, xScale, yScale, modelUnits);

                        if (g != null)
                            geometries.Add(g);
                    }
                    else if (ellipse != null)
                    {
                        g = DxfEllipse.CreateGeometry(d2DFactory, ellipse, xOffset, yOffset, xScale, yScale, modelUnits);

                        if (g != null)
                            geometries.Add(g);
                    }
                    else if (circle != null)
                    {
                        g = DxfCircle.CreateGeometry(d2DFactory, circle, xOffset, yOffset, xScale, yScale, modelUnits);

                        if (g != null)
                            geometries.Add(g);
                    }
                    else if (polyline != null)
                    {
                        g = DxfPolyline.CreateGeometry(d2DFactory, polyline, xOffset, yOffset, xScale, yScale, modelUnits);

                        if (g != null)
                            geometries.Add(g);
                    }
                    else if (line != null)
                    {
                        g = DxfLine.CreateGeometry(d2DFactory, line, xOffset, yOffset, xScale, yScale, modelUnits);

                        if (g != null)
                            geometries.Add(g);
                    }
                    else if (mtext != null)
                    {
                    }
                    else if (text != null)
                    {
                    }
                    else if (insert != null)
                    {
                        // An insert whose block is null adds nothing.
                        if (insert.Block != null)
                        {
                            // The insert repeats its block over a grid of rows by columns. A count
                            // of zero or less makes the loops below run no times, so that insert
                            // adds nothing.
                            int cols = insert.NumberOfColumns;
                            int rows = insert.NumberOfRows;

                            // The spacings are in model units and are converted to internal values
                            // inside the offset calculation below.
                            double rowSpace = insert.RowSpacing;
                            double colSpace = insert.ColumnSpacing;

                            // Rows form the outer loop and columns the inner one. This sets the
                            // order of the copies in the group, not their positions.
                            for (int y = 0; y < rows; y++)
                            {
                                for (int x = 0; x < cols; x++)
                                {
                                    // Each grid cell's origin is the parent offset plus the insert
                                    // point converted from model units, plus x column spacings and
                                    // y row spacings, scaled by the parent's scale as the block's
                                    // other entities are. For example, with insert X 10 and column
                                    // spacing 5 (both already internal), x = 2 and a parent scale
                                    // of 1, the cell origin X is xOffset + 10 + 10. The result is
                                    // narrowed to float.
                                    PointF offset = new PointF((float)(xOffset + (ChartUnits.ConvertDisplayToInternalValue(modelUnits, insert.InsertLocationX) + x * ChartUnits.ConvertDisplayToInternalValue(modelUnits, colSpace)) * xScale), (float)(yOffset + (ChartUnits.ConvertDisplayToInternalValue(modelUnits, insert.InsertLocationY) + y * ChartUnits.ConvertDisplayToInternalValue(modelUnits, rowSpace)) * yScale));
                                    // Each copy is rotated by the insert's angle in degrees about
                                    // its own cell origin. The grid itself stays axis-aligned
                                    // while every copy turns in place. In Direct2D's y-down space,
                                    // with an angle of 90 and a cell origin of (10, 0), a block
                                    // point built at (11, 0) lands at (10, 1).
                                    Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F transform = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F.Rotation((float)insert.AngleDegrees, new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(offset.X, offset.Y));
                                    // The block's entities are built with this cell's origin as
                                    // their offset and the insert's own scale. Those scales
                                    // multiply the parent's scale, so nested inserts compound
                                    // scaling. The recursion has no depth
                                    // limit and assumes a block never contains an insert of
                                    // itself.
                                    Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry geo = this.CreateGeometry(d2DFactory, insert.Block.EntityContainer, offset.X, offset.Y, xScale * insert.ScaleX, yScale * insert.ScaleY, modelUnits);

                                    // A null result from an empty block, or from a nested failure,
                                    // is skipped and this cell adds nothing.
                                    if (geo != null)
                                    {
                                        // The rotated geometry is the part kept for this cell and
                                        // is disposed later with the other parts once the group is
                                        // built.
                                        Geometry transformed = d2DFactory.CreateTransformedGeometry(geo, transform);

                                        geometries.Add(transformed);

                                        // The unrotated geometry is disposed as soon as the
                                        // transformed one has been made from it.
                                        geo.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }

                // With no parts, null is returned rather than an empty group. An empty block
                // therefore drops out of its parent through the null check after the recursive
                // call.
                if (geometries.Count > 0)
                {
                    // The winding fill mode only governs how the group would be filled or
                    // hit-tested; stroking in Render draws each part's outline either way.
                    geometry = d2DFactory.CreateGeometryGroup(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FillMode.Winding, geometries);

                    // Each part is disposed right after the group is created from the list.
                    foreach (Geometry g in geometries)
                        g.Dispose();
                }
            }
            catch (Exception exception)
            {
                // A failure is logged and geometry keeps its current value, which is null unless
                // the group was already created.
                WindowsEvent.Log(exception);
            }

            // The caller owns the returned group, or gets null when nothing was built.
            return geometry;
        }
    }
}
