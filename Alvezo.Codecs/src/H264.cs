/*
 * Classifies H.264 NAL units by the type in the low five bits of their header byte, and picks
 * frame start offsets from a list of NAL positions.
 */
namespace Alvezo.Codecs
{

	public class H264
	{
		public static readonly string[] Names = ["0", "P", "2", "3", "4", "IDR", "SEI", "SPS", "PPS", "AUD"];
		public static readonly byte[] AUD = [H264.AsByte(H264.NUT.AUD), 0xf0];

		public enum NUT : int
		{
			P = 1,
			IDR = 5,
			SEI = 6,
			SPS = 7,
			PPS = 8,
			AUD = 9,
			Mask = 0x1f
		}

		public static bool IsFrameStart(NUT nut)
		{
			return nut == NUT.IDR || nut == NUT.P;
		}

		public static NUT AsNUT(byte value)
		{
			// Masks to the low five bits; for example, 0x65 gives 5 (IDR) and 0x67 gives 7 (SPS).
			return (NUT)value & NUT.Mask;
		}

		public static byte AsByte(NUT nut)
		{
			return (byte)nut;
		}

		public static List<int> FrameStartOfsFromNalPostions(ReadOnlySpan<byte> data, List<int> nals)
		{
			List<int> starts = [];
			bool audMissed = false;
			int ofsSPS = -1;
			int ofsPPS = -1;
			foreach (var ofs in nals)
			{
				// Each listed offset is read as sitting three bytes before its NAL header byte.
				switch (AsNUT(data[ofs + 3]))
				{
					case NUT.SPS: ofsSPS = ofs; break;
					case NUT.PPS: ofsPPS = ofs; break;
					// Once an AUD is seen, only AUD offsets are added as starts; IDR and P units
					// stop adding their own.
					case NUT.AUD: starts.Add(ofs); audMissed = true; break;

					case NUT.IDR:
						if (!audMissed)
						{
							if (ofsSPS < 0 || ofsPPS < 0)
							{
								Console.WriteLine($"IDR without sps/pps found @{ofs}");
								ofsSPS = ofs;
							}
							// An IDR frame starts at its preceding SPS; for example, SPS@0,
							// PPS@10, IDR@20, P@500 gives starts 0 and 500. With no SPS or PPS
							// pending, the IDR's own offset is used.
							starts.Add(ofsSPS);
							// invalidate preceding sps/pps
							ofsSPS = ofsPPS = -1;
						}
						break;

					case NUT.P:
						if (!audMissed)
						{
							starts.Add(ofs);
							// invalidate preceding sps/pps
							ofsSPS = ofsPPS = -1;
						}
						break;

				}
			}
			return starts;
		}
	}
}
