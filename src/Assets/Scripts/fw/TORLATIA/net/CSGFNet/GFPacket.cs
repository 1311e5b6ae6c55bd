/*
 * Builds, serializes and parses framed network packets made of a one-character kind, fixed-width
 * serial and length fields, and a JSON body. The constructor turns a Json value into body bytes,
 * optionally wrapping it in a new JSON object that carries a zipped, encrypted or encrypted-zipped
 * string keyed by pser. Serialize writes the header and body. Deserialize parses a header from a
 * byte array and hands any complete body to BuildBody, which reverses the wrapping. Receive reads
 * a fixed-size header from a stream, then the body of the stated length. CompareTo orders packets
 * by pser.
 */
using TORLATIA.Util;
using TORLATIA.Net.JsonBase;
using System;
using System.Text;
using System.IO;

namespace TORLATIA.Net.CSGFNet {
	public class GFPacket : IComparable {
		public const char GFN_PKT_CONN = 'C';
		public const char GFN_PKT_ACCEPT = 'D';
		public const char GFN_PKT_EVENT = 'E';
		public const char GFN_PKT_REQUEST = 'R';
		public const char GFN_PKT_RESPONSE = 'S';
		public const char GFN_PKT_RESENDRQ = 'T';
		public const char GFN_PKT_CHECK = 'H';
		public const char GFN_PKT_CLOSE = 'Q';

		private const int GFN_HDR_SERNO = 16;
		private const int GFN_HDR_BODY = 5;
		/// <summary>
		/// The header is 1 + 16 + 16 + 5 = 38 bytes, and Receive reads exactly this many before the
		/// body. With a session key the first 16-byte field is split into two 8-byte fields, so the
		/// total stays 38.
		/// </summary>
		private const int GFN_HDR_SIZE = 1 + GFN_HDR_SERNO + GFN_HDR_SERNO + GFN_HDR_BODY;

		private char pkind;
		private long pser;
		private long rser;
		private int blen;
		private byte[] body;
		private long sessKey;

		private Json jsn;

		/// <summary>
		/// Every conversion between strings and bytes uses this encoding, so the sender and
		/// receiver must agree on it.
		/// </summary>
		private static Encoding charset = GFNet.NETCHARSET;

		public GFPacket(char pkind, long pser, long rser, Json jsn, bool isEnc, bool isDebug, bool isZip, bool isEncZip) : this(pkind, pser, rser, jsn, isEnc, isDebug, isZip, isEncZip, 0) { 
		}

		/// <summary>
		/// With no flags the body is the plain JSON text. With isZip it becomes {"zipStr":...}.
		/// With isEnc as well, that zipped wrapper is encrypted again into {"encStr":...}. isEncZip
		/// overrides both. Encryption is keyed with pser. A null jsn leaves body null and blen 0.
		/// </summary>
		public GFPacket(char pkind, long pser, long rser, Json jsn, bool isEnc, bool isDebug, bool isZip, bool isEncZip, long sessKey) {
			this.pkind = pkind;
			this.pser = pser;
			this.rser = rser;
			this.jsn = jsn;
			this.sessKey = sessKey;

			String jstr = null;
			try {
				if (jsn != null) {
					jstr = jsn.ToJsonString();
				}

				// In debug mode the body is first set to the plain JSON so the logged
				// serialization shows the unwrapped payload. The wrapping branches below overwrite
				// it.
				if (isDebug) {
					if (jstr != null) {
						body = charset.GetBytes(jstr);
						blen = body.Length;
					} else {
						blen = 0;
						body = null;
					}
					try {
						Console.WriteLine("sending...[" + charset.GetString(this.Serialize()) + "]");
					} catch(Exception e) { }
				}

				if(jsn != null) {
					if(isEncZip) {
						byte[] zipData = Zipper.Encode(jstr, charset);
						String encZipStr = Encryptor.EncryptB64(zipData, pser);

						JsonObject jObj = new JsonObject();
						jObj.Put("encZipStr", encZipStr);
						jstr = jObj.ToJsonString();

						body = charset.GetBytes(jstr);
						blen = body.Length;

						if (isDebug) {
							try {
								Console.WriteLine("send encrypted zip...[" + charset.GetString(this.Serialize()) + "]");
							} catch(Exception e) { }
						}
					} else {

						if(isZip) {
							String zipStr = Zipper.EncodeB64(jstr, charset);

							JsonObject jObj = new JsonObject();
							jObj.Put("zipStr", zipStr);
							jstr = jObj.ToJsonString();

							body = charset.GetBytes(jstr);
							blen = body.Length;

							if (isDebug) {
								try {
									Console.WriteLine("send zipped...[" + charset.GetString(this.Serialize()) + "]");
								} catch(Exception e) { }
							}
						}

						if(isEnc) {
							String encStr = Encryptor.EncryptB64(charset.GetBytes(jstr), pser);

							JsonObject jObj = new JsonObject();
							jObj.Put("encStr", encStr);
							jstr = jObj.ToJsonString();

							body = charset.GetBytes(jstr);
							blen = body.Length;

							if (isDebug) {
								try {
									Console.WriteLine("send encrypted...[" + charset.GetString(this.Serialize()) + "]");
								} catch(Exception e) { }
							}
						} else {
							// In debug mode the body may already hold the plain JSON, so it is
							// encoded here only when it does not.
							if(body == null) {
								body = charset.GetBytes(jstr);
								blen = body.Length;
							}
						}
					}
				}
			} catch(Exception e) {
				// Any failure in this block is reported with this message, including failures from
				// Zipper or Encryptor.
				throw new GFNetException("unsupported charset: " + charset, e);
			}
		}

		protected GFPacket() {
		}

		public long GetSessKey() {
			return sessKey;
		}

		public void SetSessKey(long sessKey) {
			this.sessKey = sessKey;
		}

		public byte[] Serialize() {
			try {
				MemoryStream os = new MemoryStream();

				os.WriteByte((byte) pkind);

				// A sessKey of 0 means pser fills the whole 16-character field. Otherwise the
				// field holds 8 characters of sessKey and 8 of pser. Deserialize must be told
				// which layout to expect through hasSessKey.
				if(sessKey == 0) {
					StrUtils.Write(os, StrUtils.ToHexBytes(pser, GFPacket.GFN_HDR_SERNO));
				} else {
					StrUtils.Write(os, StrUtils.ToHexBytes(sessKey, 8));
					StrUtils.Write(os, StrUtils.ToHexBytes(pser, 8));
				}

				StrUtils.Write(os, StrUtils.ToHexBytes(rser, GFPacket.GFN_HDR_SERNO));
				StrUtils.Write(os, StrUtils.ToHexBytes(blen, GFPacket.GFN_HDR_BODY));
				if(blen > 0 && body != null) {
					StrUtils.Write(os, body);
				}

				return os.ToArray();
			} catch(Exception e) {
				throw new GFNetException("write failed.", e);
			}
		}

		/// <summary>
		/// Parses the body bytes as JSON, then unwraps it. With isEncZip and an "encZipStr" key, it
		/// decrypts with pser, decompresses and reparses. Otherwise it decrypts "encStr" when isEnc
		/// is set, then unzips "zipStr" if present. The casts to JsonObject throw when the body is
		/// not an object, and that is reported as a parse failure.
		/// </summary>
		private static void BuildBody(GFPacket pkt, byte[] body, int offset, int len, bool isEnc, bool isDebug, bool isZip, bool isEncZip) {
			try {
				string jstr = charset.GetString(body, offset, len);
				pkt.jsn = Json.Parse(jstr);

				if (isEncZip) {

					String encZipStr = ((JsonObject)pkt.jsn).GetString("encZipStr");

					if (encZipStr != null) {

						if(isDebug) {
							try {
								pkt.body = charset.GetBytes(jstr);
								pkt.blen = pkt.body.Length;
								Console.WriteLine("recv encrypted zip...[" + charset.GetString(pkt.Serialize()) + "]");
							} catch(Exception e) { }
						}

						byte[] zipData = Encryptor.DecryptB64(encZipStr, pkt.pser);
						pkt.body = Zipper.Decode(zipData);
						pkt.blen = pkt.body.Length;
						pkt.jsn = Json.Parse(charset.GetString(pkt.body));
					}
				} else {

					if(isEnc) {
						String encStr = ((JsonObject)pkt.jsn).GetString("encStr");
						if(encStr != null) {

							if(isDebug) {
								try {
									pkt.body = charset.GetBytes(jstr);
									pkt.blen = pkt.body.Length;
									Console.WriteLine("recv encrypted...[" + charset.GetString(pkt.Serialize()) + "]");
								} catch(Exception e) { }
							}

							pkt.body = Encryptor.DecryptB64(encStr, pkt.pser);
							pkt.blen = pkt.body.Length;
							pkt.jsn = JsonParser.Parse(charset.GetString(pkt.body));
						}
					} else {
						// Without encryption, body keeps the received JSON text as bytes.
						pkt.body = charset.GetBytes(jstr);
						pkt.blen = pkt.body.Length;
					}

					// Unzipping happens whenever the zipStr key is present, whatever the value of
					// isZip.
					bool hasZipStr = isZip;
					String zipStr = ((JsonObject)pkt.jsn).GetString("zipStr");
					if(zipStr != null) {
						hasZipStr = true;
					}

					if(hasZipStr && zipStr != null) {

						if(isDebug) {
							try {
								Console.WriteLine("recv zipped...[" + charset.GetString(pkt.Serialize()) + "]");
							} catch (Exception e) {
							}
						}

						pkt.body = Zipper.DecodeB64(zipStr);
						pkt.blen = pkt.body.Length;
						pkt.jsn = JsonParser.Parse(charset.GetString(pkt.body));
					}
				}

				if(isDebug) {
					try {
						Console.WriteLine("recving...[" + charset.GetString(pkt.Serialize()) + "]");
					} catch (Exception e) {
					}
				}

			} catch(Exception e) {
				throw new GFNetException("JSON parse failed.", e);
			}
		}

		/// <summary>
		/// The header is read from index 0 in the layout chosen by hasSessKey. When nobody is true,
		/// input that contains only the header is accepted and the body is left unparsed. For
		/// example, blen 0x1A (26) needs inp.Length of at least 38 + 26 = 64 before BuildBody runs.
		/// </summary>
		public static GFPacket Deserialize(byte[] inp, bool nobody, bool isEnc, bool isDebug, bool isZip, bool isEncZip, bool hasSessKey) {

			int idx = 0;

			GFPacket pkt = new GFPacket();

			pkt.pkind = (char) inp[idx++];
			if(hasSessKey) {
				pkt.sessKey = StrUtils.HexToLong(inp, idx, 8);
				idx += 8;
				pkt.pser = StrUtils.HexToLong(inp, idx, 8);
				idx += 8;
			} else {
				pkt.pser = StrUtils.HexToLong(inp, idx, GFPacket.GFN_HDR_SERNO);
				idx += GFPacket.GFN_HDR_SERNO;
			}
			pkt.rser = StrUtils.HexToLong(inp, idx, GFPacket.GFN_HDR_SERNO);
			idx += GFPacket.GFN_HDR_SERNO;
			pkt.blen = (int) StrUtils.HexToLong(inp, idx, GFPacket.GFN_HDR_BODY);
			idx += GFPacket.GFN_HDR_BODY;

			// At this point idx is 38 for either header layout.
			if (pkt.blen > 0 && inp.Length >= (idx + pkt.blen)) {
				BuildBody(pkt, inp, idx, pkt.blen, isEnc, isDebug, isZip, isEncZip);
			} else if (!nobody && pkt.blen > 0) {
				throw new GFNetException("received data truncated.");
			} else if (pkt.blen == 0 && isDebug) {
				try {
					Console.WriteLine("recving...[" + charset.GetString(pkt.Serialize()) + "]");
				} catch (Exception e) {
				}
			}

			return pkt;
		}

		/// <summary>
		/// Writes the serialized bytes to the stream. A GFNetException from Serialize is rethrown,
		/// and any other error is wrapped.
		/// </summary>
		public void Send(Stream s, int timeout) {
			try {
				StrUtils.Write(s, this.Serialize());
			} catch(GFNetException ge) {
				throw ge;
			} catch(Exception e) {
				throw new GFNetException("send packet failed.", e);
			}
		}

		/// <summary>
		/// Reads the 38-byte header and parses it with nobody=true and hasSessKey=false, so no body
		/// is touched yet. Then it reads blen more bytes and unwraps them. If a non-GFNet error
		/// occurs after at least timeout ticks (milliseconds of Environment.TickCount), it is
		/// raised as GFNetTimeoutException.
		/// </summary>
		public static GFPacket Receive(Stream s, long timeout, Object owner, bool isEnc, bool isDebug, bool isZip, bool isEncZip) {
			long st = Environment.TickCount;
			try {
				byte[] b = new byte[GFN_HDR_SIZE];
				StrUtils.Read(s, b);
				GFPacket pkt = Deserialize(b, true, true, isDebug, isZip, isEncZip, false);
				byte[] body = null;
				if(pkt.blen > 0) {
					body = new byte[pkt.blen];
					StrUtils.Read(s, body);
					BuildBody(pkt, body, 0, pkt.blen, isEnc, isDebug, isZip, isEncZip);
					// BuildBody can leave body null, for example when isEnc is set but "encStr" is
					// absent and debug is off. In that case the raw received bytes are kept.
					if(pkt.body == null) {
						pkt.body = body;
					}
				}

				return pkt;
			} catch(GFNetException ge) {
				throw ge;
			} catch(Exception e) {
				long et = Environment.TickCount;
				if((et - st) >= timeout) {
					throw new GFNetTimeoutException("recv timeout.", e);
				} else {
					throw new GFNetException("receive packet failed.", e);
				}
			}
		}

		public char GetPkind() {
			return pkind;
		}

		public long GetPser() {
			return pser;
		}

		public long GetRser() {
			return rser;
		}

		public Json GetJsn() {
			return jsn;
		}

		public byte[] GetBody() {
			return body;
		}

		/// <summary>
		/// Compares by the difference of pser values. If the difference exceeds 4294967040 in
		/// either direction, the sign is inverted. For example, pser 4294967290 against 5 gives rt
		/// = 4294967285, which is above the limit, so the result is Sign(5 − 4294967290) = −1. The
		/// cast throws if o is not a GFPacket.
		/// </summary>
		public int CompareTo(object o) {
			GFPacket p = (GFPacket) o;
			long rt = GetPser() - p.GetPser();

			if(rt < -4294967040L || rt > 4294967040L) {
				return Math.Sign(p.GetPser() - GetPser());
			} else {
				return Math.Sign(rt);
			}
		}
	}
}
