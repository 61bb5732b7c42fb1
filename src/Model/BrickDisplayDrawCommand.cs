/*
 * Describes one drawing step on the brick display: the command, two coordinate pairs, fill and
 * grid flags, font, text and color. The Raw properties expose the numbers and flags as strings for
 * text-based reading and writing.
 */
namespace Model
		{
		public class BrickDisplayDrawCommand
			{
			public BrickDisplayDrawCommand(BrickDisplayCommandType cmd, int x0 = 0, int y0 = 0, 
				int x1 = 0, int y1 = 0, bool fill = false, string text = "", 
				bool useGrid = false, BrickDisplayColor color = BrickDisplayColor.Default, int fontID = 0)
				{
				Command = cmd;
				X0 = x0;
				X1 = x1;
				Y0 = y0;
				Y1 = y1;
				Text = text;
				Color = color;
				Fill = fill;
				UseGrid = useGrid;
				FontID = fontID;
				}

			public BrickDisplayCommandType Command { get; set; }
			public int X0 { get; set; }
			public int Y0 { get; set; }
			public int X1 { get; set; }
			public int Y1 { get; set; }
			public bool Fill { get; set; }
			public bool UseGrid { get; set; }
			public int FontID { get; set; }

			/// <summary>
			/// The Raw setters parse with int.Parse or bool.Parse. They throw FormatException on
			/// text that does not parse and ArgumentNullException on null. bool.Parse ignores case,
			/// so "True" from the getter round-trips.
			/// </summary>
			public string X0Raw{
				get { return X0.ToString(); }
				set { X0 = int.Parse(value);}
				}
			public string X1Raw{
				get { return X1.ToString(); }
				set { X1 = int.Parse(value);}
				}
			public string Y0Raw{
				get { return Y0.ToString(); }
				set { Y0 = int.Parse(value);}
				}
			public string Y1Raw{
				get { return Y1.ToString(); }
				set { Y1 = int.Parse(value);}
				}
			public string FillRaw{
				get { return Fill.ToString(); }
				set { Fill = bool.Parse(value); }
				}
			public string UseGridRaw{
				get { return UseGrid.ToString(); }
				set { UseGrid = bool.Parse(value); }
				}
			public string FontIDRaw{
				get { return FontID.ToString(); }
				set { FontID = int.Parse(value); }
				}
			public string Text { get; set; }
			public BrickDisplayColor Color { get; set; }
			}
		}
