/*
 * Turns a text drawing of each mino type into block offsets measured from its '@' axis block, and
 * gives each type's display name. The Shapes table is the only source of both; TypeToPoints parses
 * a drawing on every call and keeps nothing between calls. The category arrays are built once from
 * runs of consecutive MinoType values, so the enum members of a category must stay together and in
 * order. The symmetry checks rotate the parsed points about the axis, then compare the outline
 * with the original without regard to where the axis lies. Any type missing from Shapes makes
 * TypeToPoints, TypeToName and both symmetry checks throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// ミノの形と名前
    /// </summary>
    /// <remarks>
    /// 形は行を '/' で区切った図で表す。'@' は回転の中心ブロック、'#' はその他のブロック、'.' は空き。
    /// 上の行ほど上（Y が小さい）で、出現時の向きで描く。
    /// レアミノ1～27 は 3×3 に収まる 5～9 ブロックのミノ。
    /// </remarks>
    internal static class MinoShape
    {
        /// <summary>
        /// 種類ごとの名前と形
        /// </summary>
        private static readonly Dictionary<MinoType, (string Name, string Shape)> Shapes = new Dictionary<MinoType, (string Name, string Shape)>
        {
            { MinoType.I, ("Iミノ", "#@##") },
            { MinoType.O, ("Oミノ", "@#/##") },
            { MinoType.L, ("Lミノ", "..#/#@#") },
            { MinoType.J, ("Jミノ", "#../#@#") },
            { MinoType.S, ("Sミノ", ".@#/##.") },
            { MinoType.Z, ("Zミノ", "#@./.##") },
            { MinoType.T, ("Tミノ", ".@./###") },
            { MinoType.F5, ("Fペントミノ", ".##/#@./.#.") },
            { MinoType.FR5, ("F'ペントミノ", "##./.@#/.#.") },
            { MinoType.L5, ("Lペントミノ", "...#/#@##") },
            { MinoType.LR5, ("L'ペントミノ", "#.../#@##") },
            { MinoType.N5, ("Nペントミノ", "#@../.###") },
            { MinoType.NR5, ("N'ペントミノ", "..@#/###.") },
            { MinoType.P5, ("Pペントミノ", "#@#/##.") },
            { MinoType.PR5, ("P'ペントミノ", "#@#/.##") },
            { MinoType.Y5, ("Yペントミノ", ".@../####") },
            { MinoType.YR5, ("Y'ペントミノ", "..@./####") },
            { MinoType.Z5, ("Zペントミノ", "##./.@./.##") },
            { MinoType.ZR5, ("Z'ペントミノ", ".##/.@./##.") },
            { MinoType.I5, ("Iペントミノ", "##@##") },
            { MinoType.T5, ("Tペントミノ", "###/.@./.#.") },
            { MinoType.U5, ("Uペントミノ", "#.#/#@#") },
            { MinoType.V5, ("Vペントミノ", "#../@../###") },
            { MinoType.W5, ("Wペントミノ", "#../#@./.##") },
            { MinoType.X5, ("Xペントミノ", ".#./#@#/.#.") },
            { MinoType.Hx1, ("ヘキソミノ1", "##@###") },
            { MinoType.Hx2, ("ヘキソミノ2", "#..../##@##") },
            { MinoType.Hx3, ("ヘキソミノ3", "##@##/#....") },
            { MinoType.Hx4, ("ヘキソミノ4", "##@##/..#..") },
            { MinoType.Hx5, ("ヘキソミノ5", "##@##/...#.") },
            { MinoType.Hx6, ("ヘキソミノ6", "##@##/.#...") },
            { MinoType.Hx7, ("ヘキソミノ7", ".#@##/##...") },
            { MinoType.Hx8, ("ヘキソミノ8", "##.../.#@##") },
            { MinoType.Hx9, ("ヘキソミノ9", "..@##/###..") },
            { MinoType.Hx10, ("ヘキソミノ10", "##@../..###") },
            { MinoType.Hx11, ("ヘキソミノ11", "#@../####") },
            { MinoType.Hx12, ("ヘキソミノ12", "#@##/##..") },
            { MinoType.Hx13, ("ヘキソミノ13", "#@##/#..#") },
            { MinoType.Hx14, ("ヘキソミノ14", "#.@#/###.") },
            { MinoType.Hx15, ("ヘキソミノ15", "#@#./#.##") },
            { MinoType.Hx16, ("ヘキソミノ16", "#.@./####") },
            { MinoType.Hx17, ("ヘキソミノ17", "#@##/#.#.") },
            { MinoType.Hx18, ("ヘキソミノ18", "#@##/.##.") },
            { MinoType.Hx19, ("ヘキソミノ19", ".@##/###.") },
            { MinoType.Hx20, ("ヘキソミノ20", "#@#./.###") },
            { MinoType.Hx21, ("ヘキソミノ21", "#.../#@##/#...") },
            { MinoType.Hx22, ("ヘキソミノ22", "#.../#.../#@##") },
            { MinoType.Hx23, ("ヘキソミノ23", "#@##/#.../#...") },
            { MinoType.Hx24, ("ヘキソミノ24", "#.../#@##/.#..") },
            { MinoType.Hx25, ("ヘキソミノ25", ".#../#@##/#...") },
            { MinoType.Hx26, ("ヘキソミノ26", "#.../#@##/..#.") },
            { MinoType.Hx27, ("ヘキソミノ27", "..#./#@##/#...") },
            { MinoType.Hx28, ("ヘキソミノ28", "#.../#@##/...#") },
            { MinoType.Hx29, ("ヘキソミノ29", "...#/#@##/#...") },
            { MinoType.Hx30, ("ヘキソミノ30", "####/..@./..#.") },
            { MinoType.Hx31, ("ヘキソミノ31", "####/.@../.#..") },
            { MinoType.Hx32, ("ヘキソミノ32", ".###/#@../#...") },
            { MinoType.Hx33, ("ヘキソミノ33", "#.../#@../.###") },
            { MinoType.Hx34, ("ヘキソミノ34", "..##/#@#./#...") },
            { MinoType.Hx35, ("ヘキソミノ35", "#.../#@#./..##") },
            { MinoType.Hx36, ("ヘキソミノ36", ".###/#@../.#..") },
            { MinoType.Hx37, ("ヘキソミノ37", "###./..@#/..#.") },
            { MinoType.Hx38, ("ヘキソミノ38", ".#../#@##/.#..") },
            { MinoType.Hx39, ("ヘキソミノ39", "..##/#@#./.#..") },
            { MinoType.Hx40, ("ヘキソミノ40", "##../.@##/..#.") },
            { MinoType.Hx41, ("ヘキソミノ41", "..#./#@##/.#..") },
            { MinoType.Hx42, ("ヘキソミノ42", ".#../#@##/..#.") },
            { MinoType.Hx43, ("ヘキソミノ43", "..##/#@#./..#.") },
            { MinoType.Hx44, ("ヘキソミノ44", "##../.@##/.#..") },
            { MinoType.Hx45, ("ヘキソミノ45", ".###/.@../##..") },
            { MinoType.Hx46, ("ヘキソミノ46", "##../.@../.###") },
            { MinoType.Hx47, ("ヘキソミノ47", "..##/.@#./##..") },
            { MinoType.Hx48, ("ヘキソミノ48", "##../.@#./..##") },
            { MinoType.Hx49, ("ヘキソミノ49", "#@#/###") },
            { MinoType.Hx50, ("ヘキソミノ50", "###/#@./#..") },
            { MinoType.Hx51, ("ヘキソミノ51", "##./#@#/#..") },
            { MinoType.Hx52, ("ヘキソミノ52", "#../#@#/##.") },
            { MinoType.Hx53, ("ヘキソミノ53", "#@#/#../##.") },
            { MinoType.Hx54, ("ヘキソミノ54", "#@./#../###") },
            { MinoType.Hx55, ("ヘキソミノ55", "#.#/#@#/#..") },
            { MinoType.Hx56, ("ヘキソミノ56", "#../#@#/#.#") },
            { MinoType.Hx57, ("ヘキソミノ57", "##./#@#/.#.") },
            { MinoType.Hx58, ("ヘキソミノ58", "##./#@./.##") },
            { MinoType.Hx59, ("ヘキソミノ59", "##./#@#/..#") },
            { MinoType.Hx60, ("ヘキソミノ60", "#.#/#@#/.#.") },
            { MinoType.ExI, ("巨大Iミノ", "###@####/########") },
            { MinoType.ExO, ("巨大Oミノ", "####/#@##/####/####") },
            { MinoType.ExL, ("巨大Lミノ", "....##/....##/##@###/######") },
            { MinoType.ExJ, ("巨大Jミノ", "##..../##..../##@###/######") },
            { MinoType.ExS, ("巨大Sミノ", "..####/..@###/####../####..") },
            { MinoType.ExZ, ("巨大Zミノ", "####../##@#../..####/..####") },
            { MinoType.ExT, ("巨大Tミノ", "..##../..@#../######/######") },
            { MinoType.Rare1, ("レアミノ1", "#@#/#../#..") },
            { MinoType.Rare2, ("レアミノ2", "#../#@#/#..") },
            { MinoType.Rare3, ("レアミノ3", "#@./###") },
            { MinoType.Rare4, ("レアミノ4", "#@#/#.#") },
            { MinoType.Rare5, ("レアミノ5", "#../#@#/.#.") },
            { MinoType.Rare6, ("レアミノ6", "#../#@./.##") },
            { MinoType.Rare7, ("レアミノ7", "#../#@#/..#") },
            { MinoType.Rare8, ("レアミノ8", ".#./#@#/.#.") },
            { MinoType.Rare9, ("レアミノ9", "###/#@./#..") },
            { MinoType.Rare10, ("レアミノ10", "##./#@#/#..") },
            { MinoType.Rare11, ("レアミノ11", "#@#/#../##.") },
            { MinoType.Rare12, ("レアミノ12", "#.#/#@#/#..") },
            { MinoType.Rare13, ("レアミノ13", "##./#@#/.#.") },
            { MinoType.Rare14, ("レアミノ14", "##./#@./.##") },
            { MinoType.Rare15, ("レアミノ15", "#@#/###") },
            { MinoType.Rare16, ("レアミノ16", "#.#/#@#/.#.") },
            { MinoType.Rare17, ("レアミノ17", "###/#@./##.") },
            { MinoType.Rare18, ("レアミノ18", "##./#@#/##.") },
            { MinoType.Rare19, ("レアミノ19", "##./#@#/#.#") },
            { MinoType.Rare20, ("レアミノ20", "#@#/#.#/##.") },
            { MinoType.Rare21, ("レアミノ21", "#@#/#../###") },
            { MinoType.Rare22, ("レアミノ22", "#.#/#@#/#.#") },
            { MinoType.Rare23, ("レアミノ23", "##./#@#/.##") },
            { MinoType.Rare24, ("レアミノ24", "###/#@#/##.") },
            { MinoType.Rare25, ("レアミノ25", "###/#@./###") },
            { MinoType.Rare26, ("レアミノ26", "#@#/#.#/###") },
            { MinoType.Rare27, ("レアミノ27", "###/#@#/###") },
            { MinoType.RareTriominoI, ("Iトリオミノ", "#@#") },
            { MinoType.RareTriominoL, ("Lトリオミノ", "@./##") },
            { MinoType.RareExclamation, ("ビックリマーク", "##/@#/#./#.") },
            { MinoType.SRareKo, ("コの字", "#@#/..#/###") },
            { MinoType.SRareWa, ("ワの字", "###/@.#/..#/.##") },
            { MinoType.SRareRi, ("リの字", "#.#/#.#/#@#/..#") },
            { MinoType.SRareSu, ("スの字", "###/..#/.@#/##.") },
            { MinoType.SRareNum0, ("数字の0", "###/#.#/@.#/#.#/###") },
            { MinoType.SRareNum1, ("数字の1", "##./.#./.@./.#./###") },
            { MinoType.SRareNum2, ("数字の2", "###/..#/#@#/#../###") },
            { MinoType.SRareNum3, ("数字の3", "###/..#/#@#/..#/###") },
            { MinoType.SRareNum4, ("数字の4", "#.#/#.#/#@#/..#/..#") },
            { MinoType.SRareNum5, ("数字の5", "###/#../#@#/..#/###") },
            { MinoType.SRareNum6, ("数字の6", "###/#../#@#/#.#/###") },
            { MinoType.SRareNum7, ("数字の7", "###/..#/..@/..#/..#") },
            { MinoType.SRareNum8, ("数字の8", "###/#.#/#@#/#.#/###") },
            { MinoType.SRareNum9, ("数字の9", "###/#.#/#@#/..#/###") },
            { MinoType.SRareLine, ("ライン", "###@###") },
            { MinoType.SRareDiagonalLine, ("斜めライン", "#.../#@../.##./..##") },
            { MinoType.SRareCircle, ("マル", ".###./#@.##/#...#/##.##/.###.") },
            { MinoType.SRareCross, ("バツ", "##.##/.###./..@../.###./##.##") },
            { MinoType.SRareTriangle, ("サンカク", "..#../.#@#./#####") },
            { MinoType.SRareSquare, ("シカク", "#@##/#..#/#..#/####") },
            { MinoType.SRarePlus, ("プラス", "..#../..#../##@##/..#../..#..") },
            { MinoType.SRareArrow, ("矢印", "..#./..##/#@##/..##/..#.") },
            { MinoType.SRareQuestion, ("はてな", "###/#.#/..@/.##/.#.") },
            { MinoType.SRareShuriken, ("手裏剣", ".#../.@##/###./..#.") },
            { MinoType.SRareIchimatsu, ("市松模様", "##../#@#./.###/..##") },
            { MinoType.SRareKnife, ("ナイフ", "..@##/#####") },
            { MinoType.SRareRadioWaves, ("電波", "...#/..@#/.###/####") },
            { MinoType.SRareShip, ("船", "..#../..@#./#####/.###.") },
            { MinoType.SRareEighthNote, ("八分音符", ".##/.#./.@./##./##.") },
            { MinoType.SRareDrop, ("しずく", "..#../.#@#./#####/.###.") },
            { MinoType.SRareMushroom, ("キノコ", ".###./##@##/..#../.###.") },
            { MinoType.SRareClover, ("クローバー", "..#../.###./#.@.#/#####/..#..") },
            { MinoType.SRareHeart, ("ハート", "##.##/##@##/.###./..#..") },
            { MinoType.SRareDomino, ("ドミノ", "@#") },
            { MinoType.URareEx, ("EX", "###.##.##/#....###./####@##../#....###./###.##.##") },
            { MinoType.URareUnchi, ("うんち", "..#../.#@../.###./#####") },
            { MinoType.URareRunner, ("ランナー", "..##/.##./#@##/.#../##..") },
            { MinoType.URareRetweet, ("リツイート", ".#@###/##...#/#...##/#####.") },
            { MinoType.URareEye, ("目", ".#####./##.@.##/.#####.") },
            { MinoType.URarePowerSupply, ("電源プラグ", "#.#/#.#/#@#/###/.#.") },
            { MinoType.URareField, ("田", "#####/#.#.#/##@##/#.#.#/#####") },
            { MinoType.URareIgeta, ("井桁", ".#.#./##@##/.#.#./#####/.#.#.") },
            { MinoType.URareFish, ("魚", ".###.#/##@###/.###.#") },
            { MinoType.URare334, ("334", "#######.#/..#..##.#/####@####/..#..#..#/######..#") },
            { MinoType.URare1plus1, ("1+1", ".#....#/##.#.##/.##@###/.#.#..#/##...##") },
            { MinoType.URareSword, ("剣", ".#....../###@####/.#......") },
            { MinoType.URareShield, ("盾", "#####/#####/##@##/.###./..#..") },
            { MinoType.URareTrident, ("トライデント", "#.#.#/#.#.#/##@##/..#../..#../..#..") },
            { MinoType.URareOnigiri, ("おにぎり", "..#../.#@#./#####/#####") },
            { MinoType.URareDango, ("団子", "##.##.##/###@####/##.##.##") },
            { MinoType.URareGrave, ("お墓", "..#../.#@#./.###./#####") },
            { MinoType.URareSpeaker, ("スピーカー", "...#/..##/#@##/####/..##/...#") },
            { MinoType.URareKey, ("鍵", "###...../#.#@####/###..#.#") },
            { MinoType.URareMail, ("メール", "######/##..##/#.@#.#/######") },
            { MinoType.URareRocket, ("ロケット", "..#../.###./.#@#./.###./#####/#.#.#") },
            { MinoType.URareSun, ("太陽", ".#.#./#####/.#@#./#####/.#.#.") },
            { MinoType.URareUmbrella, ("傘", ".###./#####/..@../..#../.##..") },
            { MinoType.URarePlayButton, ("再生ボタン", "######/##...#/##@..#/##...#/######") },
            { MinoType.URareCup, ("カップ", "#...#/#####/.#@#./..#../.###.") },
            { MinoType.URareTorii, ("鳥居", "#######/.#...#./.##@##./.#...#./.#...#.") },
            { MinoType.URareWindmill, ("風車", "##.#/.@##/###./#.##") },
            { MinoType.URareEighthNote2, ("連桁八分音符", ".####/.#..#/.@..#/##.##/##.##") },
            { MinoType.URareSwastika, ("卍", "#.###/#.#../##@##/..#.#/###.#") },
            { MinoType.URareMonomino, ("モノミノ", "@") },
        };

        /// <summary>
        /// ペントミノ
        /// </summary>
        public static MinoType[] Pentominos { get; } = Range(MinoType.F5, MinoType.X5);

        /// <summary>
        /// ヘキソミノ
        /// </summary>
        public static MinoType[] Hexominos { get; } = Range(MinoType.Hx1, MinoType.Hx60);

        /// <summary>
        /// EX特殊ミノ（巨大ミノ）
        /// </summary>
        public static MinoType[] ExMinos { get; } = Range(MinoType.ExI, MinoType.ExT);

        /// <summary>
        /// レアミノ（テトリミノの代わりに出現する）
        /// </summary>
        public static MinoType[] RareMinos { get; } = Range(MinoType.Rare1, MinoType.RareExclamation);

        /// <summary>
        /// スーパーレアミノ（ペントミノの代わりに出現する）
        /// </summary>
        public static MinoType[] SRareMinos { get; } = Range(MinoType.SRareKo, MinoType.SRareDomino);

        /// <summary>
        /// ウルトラレアミノ（ヘキソミノ、EX特殊ミノの代わりに出現する）
        /// </summary>
        public static MinoType[] URareMinos { get; } = Range(MinoType.URareEx, MinoType.URareMonomino);

        /// <summary>
        /// Builds every value from first to last inclusive by casting the enum bounds to int; enum
        /// subtraction already yields the count minus one. For example, bounds that cast to 10 and
        /// 12 give a count of 3 and the values 10, 11, 12. A member declared between the bounds
        /// joins the category. If last comes before first, the count drops below one: zero gives an
        /// empty array and anything lower makes Enumerable.Range throw.
        /// </summary>
        private static MinoType[] Range(MinoType first, MinoType last) =>
            Enumerable.Range((int)first, last - first + 1).Select(i => (MinoType)i).ToArray();

        /// <summary>
        /// ブロックの配置を取得する（要素0が中心ブロック、他は中心ブロックからの相対位置、Yは下向き）
        /// </summary>
        public static Point[] TypeToPoints(MinoType type)
        {
            // Rows come out top to bottom, so the row index becomes Y growing downward. Rows may
            // differ in length, because each row is scanned only to its own end.
            var rows = Shapes[type].Shape.Split('/');
            // Only the first row holding '@' is used, and within it only the first '@'. A drawing
            // without '@' makes axisY -1, and the next line then throws an index error.
            int axisY = Array.FindIndex(rows, row => row.IndexOf('@') != -1);
            int axisX = rows[axisY].IndexOf('@');
            // Element 0 is the axis block at (0, 0). The '@' cell itself is skipped below because
            // only '#' is collected, so the axis is listed exactly once.
            var points = new List<Point> { Point.Empty };
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    // Every character other than '#' is ignored, including '.' and the
                    // already-counted '@'.
                    if (rows[y][x] == '#')
                    {
                        // The offset is measured from the axis. For T ".@./###", the axis sits at
                        // column 1 of row 0, and row 1 adds (-1,1), (0,1), (1,1), so the result is
                        // [(0,0), (-1,1), (0,1), (1,1)].
                        points.Add(new Point(x - axisX, y - axisY));
                    }
                }
            }
            // The array length is the number of '#' cells plus one for the axis, e.g. 4 for "#@##"
            // and 1 for the single-cell "@".
            return points.ToArray();
        }

        /// <summary>
        /// ミノ図鑑に表示する名前を取得する
        /// </summary>
        public static string TypeToName(MinoType type) => Shapes[type].Name;

        /// <summary>
        /// 180度回転すると同じ形になるか
        /// </summary>
        public static bool IsPointSymmetry(MinoType type) => IsSameShape(type, p => new Point(-p.X, -p.Y));

        /// <summary>
        /// 90度回転すると同じ形になるか
        /// </summary>
        public static bool IsRotationalSymmetry(MinoType type) => IsSameShape(type, p => new Point(-p.Y, p.X));

        /// <summary>
        /// Rotates every block about the axis, shifts the rotated set so its smallest X and Y match
        /// the original's, then requires each shifted block to be an original block. Both sets have
        /// the same number of distinct points, so one-way containment is enough to prove they are
        /// equal. For O "@#/##", the points (0,0), (1,0), (0,1), (1,1) rotated by 180 degrees have
        /// minimums of -1. That gives dx = dy = 1, which maps them back onto (1,1), (0,1), (1,0),
        /// (0,0), so the check returns true.
        /// </summary>
        private static bool IsSameShape(MinoType type, Func<Point, Point> rotate)
        {
            var points = TypeToPoints(type);
            var rotated = points.Select(rotate).ToArray();
            // Aligning the bounding boxes removes the shift caused by the axis not being at the
            // centre of the shape. This lets a shape count as symmetric even when its axis is
            // off-centre, as with I "#@##".
            int dx = points.Min(p => p.X) - rotated.Min(p => p.X);
            int dy = points.Min(p => p.Y) - rotated.Min(p => p.Y);
            return rotated.All(p => points.Contains(new Point(p.X + dx, p.Y + dy)));
        }
    }
}
