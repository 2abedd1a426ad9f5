/*
 * Extracts camera mounting angles and lens-distortion data, either from an H.264 SEI message
 * inside a raw video frame or from an XML command response, and offers simple checks over the
 * results. For frames, parse reads a 32-byte big-endian header and accepts only one data type and
 * one codec. It then scans the payload for a user-data SEI tagged with a fixed UUID and keeps the
 * unescaped bytes in _detectedSei. getSEI hands that buffer out and parseSEI decodes it as
 * type-length records. parseResponse fills the same angle, radius and theta fields from
 * hex-encoded records, so isFisheye, is360 and getTiltAngle report whichever parse ran last.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;


namespace WelriZa.Client
{
    /// <summary>
    /// Holds parse state between calls: each parse overwrites the header fields, and the query
    /// methods only give meaningful values after parse, parseSEI or parseResponse has run.
    /// </summary>
    class BDewarping_InlineInfo
    {
        /// <summary>
        /// Sixteen-byte identifier that an SEI payload must start with to be accepted; parseH264
        /// compares the bytes right after the size field against it.
        /// </summary>
        private static readonly byte[] UUID_ISO_IEC_11578_IXDALIN = new byte[]{0x40, 0xf7, 0x16, 0x6b, 
                                                                             0xb9, 0x5d, 0x47, 0x46, 
                                                                             0xac, 0xdc, 0x01, 0x32, 
                                                                             0xad, 0x67, 0x85, 0xe2};
        /// <summary>
        /// Working buffer sized to the UUID for the comparison, then resized in place to the
        /// unescaped payload once a match is found; parseH264 sets its size back to the UUID length
        /// at the start of every call.
        /// </summary>
        private byte[] _detectedSei = new byte[UUID_ISO_IEC_11578_IXDALIN.Length];
        /// <summary>
        /// Header fields decoded by parseFixedHeader; parse checks _dataType and _codecType, while
        /// _length is stored but read nowhere else in this class.
        /// </summary>
        private ushort _dataType;
        private uint _length;
        private ushort _codecType;
        /// <summary>
        /// Set once parse finds a matching SEI and never cleared, so getSEI keeps succeeding after
        /// later failed parses, with whatever _detectedSei then holds.
        /// </summary>
        private bool _available;
        /// <summary>
        /// Set when the codec is not the accepted one, or when a record length runs past the data
        /// in parseSEI or parseResponse; nothing resets it to false.
        /// </summary>
        private bool _wrongCodec;
        public bool _isIxdalin;

        /// <summary>
        /// Minus one marks an angle as not yet known; parseSEI and the mounting branch of
        /// parseResponse reset all three to this value before decoding.
        /// </summary>
        private float _panAngle = -1.0f;
        private float _tiltAngle = -1.0f;
        private float _rollAngle = -1.0f;

        /// <summary>
        /// _mountingInfoAvailable is written but never read in this class; _lensInfoAvailable is
        /// exposed through lensInfoAvailable.
        /// </summary>
        private bool _lensInfoAvailable;
        private bool _mountingInfoAvailable;
        /// <summary>
        /// _maxRadius is the largest normalized radius seen and _lastTheta the scaled angle from
        /// the last table entry; is360 and isFisheye read them.
        /// </summary>
        private float _maxRadius;
        private float _lastTheta;

        /// <summary>
        /// Values parsed from lens response records; neither list is ever cleared, so each 0x0be6
        /// response appends to what earlier ones left.
        /// </summary>
        private List<double> _lensX_Y = new List<double>();
        private List<double> _radius_angle = new List<double>();

        /// <summary>
        /// Scale factor applied to raw theta values to produce _lastTheta, which isFisheye treats
        /// as radians; the SEI path and the XML lens path both use it.
        /// </summary>
        private const float DENOM = 5.960465e-08f;
        

        public bool lensInfoAvailable()
        {
            return _lensInfoAvailable;
        }
        /// <summary>
        /// Stays -1 until a record that carries tilt has been parsed; parseResponse record types 1
        /// and 3 set only pan, so tilt keeps its reset value after them.
        /// </summary>
        public float getTiltAngle()
        {
            return _tiltAngle;
        }

        public bool wrongCodec()
        {
            return _wrongCodec;
        }

        /// <summary>
        /// Doubles _lastTheta and compares the result with a fixed radian threshold; for example a
        /// _lastTheta of 1.4 gives 2.8, which exceeds it and returns true, while the reset value of
        /// zero returns false.
        /// </summary>
        public bool isFisheye()
        {
            float angle = _lastTheta * 2; //Radian

            return angle > 2.6179938155736564;
        }

        /// <summary>
        /// True while the largest radius stays below 0.4, which includes the reset value of zero
        /// after a parse that found no lens records. For example, a largest raw radius of 26214
        /// gives 26214/65536 ≈ 0.39999 and returns true, while 26215 gives just over 0.4 and
        /// returns false.
        /// </summary>
        public bool is360()
        {
            return _maxRadius < 0.4f;
        }

        /// <summary>
        /// Returns false and leaves seiData untouched until a parse has succeeded. After that, the
        /// assignment replaces the resized array, so the caller's variable refers to the internal
        /// _detectedSei array itself and sees any later changes to it.
        /// </summary>
        public bool getSEI(ref byte[] seiData)
        {
            bool ret = false;
            if (_available == true)
            {
                Array.Resize(ref seiData, _detectedSei.Length);
                seiData = _detectedSei;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Runs its steps in a fixed order: the header first (which also byte-swaps header fields
        /// in rawData), then the data-type check, then the codec check, and only then the payload
        /// scan. It returns false for a short buffer, another data type, another codec (which also
        /// sets _wrongCodec) or no matching SEI.
        /// </summary>
        public bool parse(byte[] rawData)
        {
            if (!parseFixedHeader(rawData))
            {
                return false;
            }

            if (_dataType != 0x10) //Check for DMS Data type
            {
                return false;
            }

            if (_codecType == 10) //Check for codec
            {
                if (parseH264(rawData)) //Check for H264
                {
                    _available = true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                _wrongCodec = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans the payload after the 32-byte header for an Annex B start code and checks that the
        /// following NAL unit is an SEI with user-data payload type 5, then compares its UUID. On a
        /// match it copies the payload into _detectedSei, dropping emulation-prevention 0x03 bytes.
        /// Any other NAL unit just lets the scan continue from where it stopped.
        /// </summary>
        private bool parseH264(byte[] rawData)
        {
            int curPos = 32; //Payload starts at byte 32
            int nALUStart = -1;
            uint marker = 0;
            bool moreData = true;
            bool seiFound = false;

            // A previous successful call leaves _detectedSei at the payload size, so it is set
            // back to UUID length before BlockCopy writes into it.
            Array.Resize(ref _detectedSei, UUID_ISO_IEC_11578_IXDALIN.Length);

            // At least four payload bytes are needed for the first four-byte read.
            if (rawData.Length < curPos + 4)
            {
                return false;
            }

            while (moreData)
            {
                // Reads four bytes at every offset, advancing one byte per step; on a
                // little-endian machine the start code 00 00 00 01 reads as 0x01000000.
                marker = BitConverter.ToUInt32(rawData, curPos);
                curPos++;
                // Stopping four bytes short of the end keeps the next four-byte read inside the
                // array; reaching that point ends the call with false.
                if (curPos >= rawData.Length - 4)
                {
                    if (nALUStart > 0)
                    {
                        seiFound = true;
                    }
                    return false;
                }
                if ((marker != 0x01000000) && (seiFound == false))
                {
                    continue;
                }

                // Steps past the rest of the start code to the NAL header byte, whose low five
                // bits give the unit type; 6 is SEI.
                curPos += 3;
                if ((rawData[curPos] & 0x1F) == 0x06)
                {
                    curPos++;
                    // Only payload type 5 is accepted; any other SEI payload type ends the whole
                    // scan with false rather than searching further.
                    if (curPos >= rawData.Length || rawData[curPos] != 0x05)
                    {
                        return false;
                    }

                    curPos++;
                    // Requires room for at least one size byte plus the UUID before reading either
                    // of them.
                    if (curPos + 1 + UUID_ISO_IEC_11578_IXDALIN.Length > rawData.Length)
                    {
                        return false;
                    }
                    // The payload size is a run of 0xFF bytes, each adding 255, ended by a byte
                    // below 255.
                    int seiLen = 0;
                    // The loop also stops when too little room would remain for the UUID, and the
                    // stopping byte is then added whatever its value.
                    while (rawData[curPos] == 0xFF && curPos + 1 + UUID_ISO_IEC_11578_IXDALIN.Length < rawData.Length)
                    {
                        seiLen += 255;
                        curPos++;
                    }
                    // Example: size bytes FF FF 10 give 255 + 255 + 16 = 526.
                    seiLen += rawData[curPos];
                    curPos++;
                    // Copies UUID-length bytes for comparison; the bounds checks above keep this
                    // copy inside rawData.
                    Buffer.BlockCopy(rawData, curPos, _detectedSei, 0, UUID_ISO_IEC_11578_IXDALIN.Length);

                    //Compare UUID
                    if (UUID_ISO_IEC_11578_IXDALIN.SequenceEqual(_detectedSei))
                    {
                        curPos += UUID_ISO_IEC_11578_IXDALIN.Length;
                        // Here seiLen counts the bytes after the UUID; a length below two, or a
                        // payload running past rawData, ends the call with false.
                        if (seiLen < 2 || curPos + seiLen > rawData.Length)
                        {
                            return false;
                        }
                        // Resizing to the full escaped length gives enough room, because removing
                        // escape bytes only shrinks what is written.
                        Array.Resize(ref _detectedSei, seiLen);
                        int endpos = curPos + seiLen;
                        // The first two bytes are copied unchanged so the loop can always look
                        // back two output bytes.
                        _detectedSei[0] = rawData[curPos++];
                        _detectedSei[1] = rawData[curPos++];
                        UInt16 seiDetectedIdx = 2;


                        for (; curPos < endpos; )
                        {
                            // Drops a 0x03 only when the two bytes already written are both zero,
                            // following H.264 emulation prevention; for example the input 00 00 03
                            // 01 is written as 00 00 01.
                            if (_detectedSei[seiDetectedIdx - 2] != 0 || _detectedSei[seiDetectedIdx - 1] != 0 || rawData[curPos] != 3)
                            {
                                _detectedSei[seiDetectedIdx++] = rawData[curPos];
                            }
                            curPos++;
                        }

                        Array.Resize(ref _detectedSei, seiDetectedIdx - 1);

                        return true;
                    }
                }
                if (!moreData)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Decodes the unescaped SEI bytes as records, each a big-endian 16-bit type and 16-bit
        /// length followed by that many bytes. It resets every output first, so values from an
        /// earlier parse never survive. Each Array.Reverse pair swaps bytes for BitConverter and
        /// then restores them, leaving detectedSei unchanged on return. Buffers of 16 bytes or
        /// fewer return false with the outputs in their reset state.
        /// </summary>
        public bool parseSEI(byte[] detectedSei)
        {
            int pos = 0;

            _lensInfoAvailable = false;
            _mountingInfoAvailable = false;
            
            _panAngle = -1.0f;
            _tiltAngle = -1.0f;
            _rollAngle = -1.0f;

            _maxRadius = 0.0f;
            _lastTheta = 0.0f;

            if (detectedSei.Count() > 16)
            {
                // Runs while more than four bytes remain past pos, so a trailing header with no
                // body after it is not read.
                while (pos + 4 < detectedSei.Count())
                {
                    Array.Reverse(detectedSei, pos, 2);
                    UInt16 type = BitConverter.ToUInt16(detectedSei, pos);
                    Array.Reverse(detectedSei, pos, 2);
                    pos++; pos++;

                    Array.Reverse(detectedSei, pos, 2);
                    UInt16 length = BitConverter.ToUInt16(detectedSei, pos);
                    Array.Reverse(detectedSei, pos, 2);
                    pos++; pos++;

                    // A record that claims more bytes than remain flags the data as wrong and
                    // abandons the rest, even if earlier records were already decoded into the
                    // fields.
                    if ((length + pos) > detectedSei.Count())
                    {
                        _wrongCodec = true;
                        return false;
                    }

                    // Type 130 with exactly 20 bytes carries pan, tilt and roll as its first three
                    // big-endian 16-bit values; other lengths are skipped. For example, a raw pan
                    // of 16384 gives 16384 × 9.58738e-05 ≈ 1.5708.
                    if (type == 130)
                    {
                        if (length == 20)
                        {
                            Array.Reverse(detectedSei, pos, 2);
                            UInt16 pan = BitConverter.ToUInt16(detectedSei, pos);
                            Array.Reverse(detectedSei, pos, 2);
                            
                            Array.Reverse(detectedSei, pos + 2, 2);
                            UInt16 tilt = BitConverter.ToUInt16(detectedSei, pos + 2);
                            Array.Reverse(detectedSei, pos + 2, 2);
                            
                            Array.Reverse(detectedSei, pos + 4, 2);
                            UInt16 roll = BitConverter.ToUInt16(detectedSei, pos + 4);
                            Array.Reverse(detectedSei, pos + 4, 2);

                            //16 bit angle in units of (2*PI/65536) radians.
                            _panAngle = 9.58738e-05f * pan;
                            _tiltAngle = 9.58738e-05f * tilt;
                            _rollAngle = 9.58738e-05f * roll;
                            _mountingInfoAvailable = true;
                        }
                    }
                    else if (type == 134)
                    {
                        // Type 134 longer than 8 bytes starts with a pair count and a scale,
                        // followed by that many pairs of 16-bit theta and radius, four bytes per
                        // pair.
                        if (length > 8)
                        {
                            Array.Reverse(detectedSei, pos, 2);
                            UInt16 coefCount = BitConverter.ToUInt16(detectedSei, pos);
                            Array.Reverse(detectedSei, pos, 2);

                            Array.Reverse(detectedSei, pos + 2, 2);
                            // The scale is read as 16 bits and widened, so curTheta below is theta
                            // times this value in 32-bit unsigned arithmetic.
                            UInt32 denom = BitConverter.ToUInt16(detectedSei, pos + 2);
                            Array.Reverse(detectedSei, pos + 2, 2);

                            // The pair table is decoded only if count × 4 bytes fit after the
                            // four-byte prefix, and at most 511 pairs are read; _lensInfoAvailable
                            // is set even when the table does not fit.
                            if ((pos + 4 + (coefCount * 4)) <= detectedSei.Length)
                            {
                                for (int i = 0; i < Math.Min((int)coefCount, 511); i++)
                                {
                                    Array.Reverse(detectedSei, pos + 4 + (i * 4), 2);
                                    UInt16 theta = BitConverter.ToUInt16(detectedSei, pos + 4 + (i * 4));
                                    Array.Reverse(detectedSei, pos + 4 + (i * 4), 2);

                                    Array.Reverse(detectedSei, pos + 6 + (i * 4), 2);
                                    UInt16 radius = BitConverter.ToUInt16(detectedSei, pos + 6 + (i * 4));
                                    Array.Reverse(detectedSei, pos + 6 + (i * 4), 2);

                                    // Radius is normalized by 65536 and only the maximum is kept,
                                    // while theta is overwritten on each pass so the last pair
                                    // wins. For example, theta 100 with scale 2 gives curTheta 200
                                    // and _lastTheta = 200 × DENOM.
                                    float curRadius = (float)radius / 65536.0f;
                                    UInt32 curTheta = (UInt32)theta * denom;

                                    if (curRadius > _maxRadius)
                                    {
                                        _maxRadius = curRadius;
                                    }

                                    _lastTheta = (float)curTheta * DENOM;
                                }
                            }

                            _lensInfoAvailable = true;
                        }
                    }
                    // Skips the record body whatever its type, so unknown types are passed over.
                    pos += length;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns each pair of hex characters into one byte; a trailing odd character is ignored, an
        /// empty string gives an empty array, and non-hex characters make Convert.ToByte throw.
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

        /// <summary>
        /// Reads an XML reply whose command element names the request and whose result element
        /// holds hex-encoded records. Each record is a big-endian 16-bit length (counting its own
        /// four-byte header) followed by a 16-bit type, which is the reverse of the SEI record
        /// order. A 0x0be5 command fills the mounting angles and a 0x0be6 command the lens fields.
        /// Malformed XML or a missing command node makes the call throw.
        /// </summary>
        public bool parseResponse(String receivedData)
        {
            XmlDocument xdoc = new XmlDocument();
            // A null resolver stops the document from fetching external resources, such as DTDs,
            // while it loads.
            xdoc.XmlResolver = null;
            string xpath = "rcp/result/str";
            xdoc.Load(new System.IO.StringReader(receivedData));
            XmlNode result = xdoc.SelectSingleNode(xpath);
            
            xpath = "rcp/command/hex";
            var commandText = xdoc.SelectSingleNode(xpath).InnerText;
            // Whitespace is stripped so the Contains checks match however the reply spaces its hex
            // text.
            string command = Regex.Replace(commandText, @"\s+", ""); 

            //0xbe5 for Mounting Data
            if (command.Contains("0x0be5") && result != null)
            {
                // Stripping whitespace makes every two characters one byte, so a character offset
                // is always twice the byte offset; the Substring calls below rely on this.
                receivedData = Regex.Replace(result.InnerText, @"\s+", "");
                int pos = 0;

                _lensInfoAvailable = false;
                _mountingInfoAvailable = false;

                _panAngle = -1.0f;
                _tiltAngle = -1.0f;
                _rollAngle = -1.0f;

                byte[] msg = Encoding.BigEndianUnicode.GetBytes(receivedData);
                int hexLength = receivedData.Length;
                byte[] val;
                val = new byte[hexLength / 2];
                for (int i = 0; i < hexLength; i += 2)
                {
                    val[i / 2] = Convert.ToByte(receivedData.Substring(i, 2), 16);
                }

                // The length test counts hex characters, so at least nine bytes are needed; a
                // shorter result falls through and, for a command without 0x0be6, ends in false.
                if (receivedData.Count() > 16)
                {
                    while (pos + 4 < val.Count())
                    {
                        Array.Reverse(val, pos, 2);
                        UInt16 length = BitConverter.ToUInt16(val, pos);
                        Array.Reverse(val, pos, 2);
                        pos++; pos++;

                        Array.Reverse(val, pos, 2);
                        UInt16 type = BitConverter.ToUInt16(val, pos);
                        Array.Reverse(val, pos, 2);
                        pos++; pos++;

                        //Check if data length is out of limits; a record holds at least its header.
                        if (length < 4 || (length + pos - 4) > val.Count())
                        {
                            _wrongCodec = true;
                            return false;
                        }

                        // Types 1 and 2 hold raw big-endian 32-bit angles, and types 3 and 4 hold
                        // the same angles as ASCII numbers; type 0 and any unlisted type carry
                        // nothing read here.
                        switch (type)
                        {
                            case 0: break;
                            case 1:
                                {
                                    if (length == 8)
                                    {
                                        // Values are big-endian like the record header, so each is
                                        // reversed for BitConverter and then reversed back.
                                        Array.Reverse(val, pos, 4);
                                        // Example: a raw value of 32768 gives 32768 × 9.58738e-05
                                        // ≈ 3.1416.
                                        _panAngle = 9.58738e-05f * Convert.ToSingle(
                                            BitConverter.ToUInt32(val, pos));
                                        Array.Reverse(val, pos, 4);
                                        _mountingInfoAvailable = true;
                                    }
                                    break;
                                }

                            case 2:
                                {
                                    if (length == 16)
                                    {
                                        Array.Reverse(val, pos, 4);
                                        _panAngle = 9.58738e-05f * Convert.ToSingle(
                                            BitConverter.ToUInt32(val, pos));
                                        Array.Reverse(val, pos, 4);
                                        Array.Reverse(val, pos + 4, 4);
                                        _tiltAngle = 9.58738e-05f * Convert.ToSingle(
                                            BitConverter.ToUInt32(val, pos + 4));
                                        Array.Reverse(val, pos + 4, 4);
                                        Array.Reverse(val, pos + 8, 4);
                                        _rollAngle = 9.58738e-05f * Convert.ToSingle(
                                            BitConverter.ToUInt32(val, pos + 8));
                                        Array.Reverse(val, pos + 8, 4);
                                        _mountingInfoAvailable = true;
                                    }
                                    break;
                                }

                            case 3:
                                {
                                    if (length > 4)
                                    {
                                        // The string offset is pos times two because each byte is
                                        // two hex characters; only this record's value is taken.
                                        string temp = receivedData.Substring(pos * 2, (length - 4) * 2);
                                        _panAngle = 9.58738e-05f * Single.Parse(
                                            Encoding.ASCII.GetString(FromHex(temp)), CultureInfo.InvariantCulture);
                                        _mountingInfoAvailable = true;
                                    }
                                    break;
                                }

                            case 4:
                                {
                                    if (length > 4)
                                    {
                                        // The ASCII text is split on 3b, the hex form of ';', into
                                        // pan, tilt and roll in that order; fewer than three
                                        // parts, or text that Single.Parse rejects, makes the call
                                        // throw.
                                        string[] temp = receivedData.Substring(pos * 2, (length - 4) * 2).Split(new string[] { "3b" }, StringSplitOptions.None);
                                        _panAngle = 9.58738e-05f * Single.Parse(
                                            Encoding.ASCII.GetString(FromHex(temp[0])), CultureInfo.InvariantCulture);
                                        _tiltAngle = 9.58738e-05f * Single.Parse(
                                            Encoding.ASCII.GetString(FromHex(temp[1])), CultureInfo.InvariantCulture);
                                        _rollAngle = 9.58738e-05f * Single.Parse(
                                            Encoding.ASCII.GetString(FromHex(temp[2])), CultureInfo.InvariantCulture);
                                        _mountingInfoAvailable = true;
                                    }
                                    break;
                                }
                        }
                        // The stored length includes the four header bytes already consumed, so
                        // only the rest is skipped; the check above rules out a length below four.
                        pos += length - 4;
                    }
                    return true;
                }
            }

            //0xbe6 for Lens Distortion Correction Settings
            if (command.Contains("0x0be6") && result != null)
            {
                receivedData = Regex.Replace(result.InnerText, @"\s+", "");
                int pos = 0;

                // Only the lens outputs are reset here; the angle fields keep whatever an earlier
                // response or SEI left.
                _lensInfoAvailable = false;
                _maxRadius = 0.0f;
                _lastTheta = 0.0f;

                byte[] msg = Encoding.BigEndianUnicode.GetBytes(receivedData);
                int hexLength = receivedData.Length;
                byte[] val;
                val = new byte[hexLength / 2];
                for (int i = 0; i < hexLength; i += 2)
                {
                    val[i / 2] = Convert.ToByte(receivedData.Substring(i, 2), 16);
                }
                double parsedValue;
                // As in the mounting branch, the result must exceed sixteen hex characters;
                // otherwise this branch returns false.
                if (receivedData.Count() > 16)
                {
                    while (pos + 4 < val.Count())
                    {
                        Array.Reverse(val, pos, 2);
                        UInt16 length = BitConverter.ToUInt16(val, pos);
                        Array.Reverse(val, pos, 2);
                        pos++; pos++;

                        Array.Reverse(val, pos, 2);
                        UInt16 type = BitConverter.ToUInt16(val, pos);
                        Array.Reverse(val, pos, 2);
                        pos++; pos++;

                        //Check if data length is out of limits; a record holds at least its header.
                        if (length < 4 || (length + pos - 4) > val.Count())
                        {
                            _wrongCodec = true;
                            return false;
                        }

                        switch (type)
                        {
                            // Type 0 holds ';'-separated ASCII numbers that are appended to
                            // _lensX_Y; parts that Double.TryParse rejects are skipped without
                            // failing the call.
                            case 0:
                                {
                                    if (length > 4)
                                    {
                                        // Only this record's text is split, so later records add
                                        // no values here.
                                        string[] lensDistortionXY_dim = receivedData.Substring(pos * 2, (length - 4) * 2).Split(new string[] { "3b" }, StringSplitOptions.None);
                                        for (int X = 0; X < lensDistortionXY_dim.Length; X++)
                                        {
                                            if (lensDistortionXY_dim[X] != null)
                                            {
                                                byte[] asciiBytes = FromHex(lensDistortionXY_dim[X]);
                                                if (Double.TryParse(Encoding.ASCII.GetString(asciiBytes), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedValue) == true)
                                                    _lensX_Y.Add(parsedValue);
                                            }
                                        }
                                        _lensInfoAvailable = true;
                                    }
                                    break;
                                }

                            case 1:
                                {
                                    if (length > 4)
                                    {
                                        // Type 1 holds ';'-separated numbers that are appended to
                                        // _radius_angle and read as radius and angle: the
                                        // second-to-last value gives _maxRadius and the last gives
                                        // _lastTheta.
                                        string[] radius_angle = receivedData.Substring(pos * 2, (length - 4) * 2).Split(new string[] { "3b" }, StringSplitOptions.None);
                                        for (int X = 0; X < radius_angle.Length; X++)
                                        {
                                            if (radius_angle[X] != null)
                                            {
                                                byte[] asciiBytes = FromHex(radius_angle[X]);
                                                if (Double.TryParse(Encoding.ASCII.GetString(asciiBytes), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedValue) == true)
                                                    _radius_angle.Add(parsedValue);
                                            }
                                        }

                                        _lensInfoAvailable = true;
                                        // These indexes use the whole accumulated list, so if
                                        // fewer than two values have ever been added the index is
                                        // out of range and throws. Example: a list ending in 26214
                                        // and 1000 gives _maxRadius ≈ 0.39999 and _lastTheta =
                                        // 1000 × DENOM.
                                        _maxRadius = (float)_radius_angle[_radius_angle.Count - 2] / 65536.0f;
                                        _lastTheta = (float)_radius_angle[_radius_angle.Count - 1] * DENOM;
                                    }
                                    break;
                                }
                        }
                        pos += length - 4;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads the 32-byte header. Data type, length, codec, width and height are big-endian and
        /// are byte-swapped in place in rawData so BitConverter can read them, and they stay
        /// swapped afterwards. The two timestamps and the reserved word are read without swapping.
        /// Only data type, length and codec are stored; the other reads just move curPos to the end
        /// of the header.
        /// </summary>
        private bool parseFixedHeader(byte[] rawData)
        {
            int curPos = 0;

            // Anything shorter than 32 bytes fails before any bytes are swapped.
            if (rawData.Length < 32)
            {
                return false;
            }

            Array.Reverse(rawData, curPos, 2);
            _dataType = BitConverter.ToUInt16(rawData, curPos); curPos += 2;
            Array.Reverse(rawData, curPos, 4);
            _length = BitConverter.ToUInt32(rawData, curPos); curPos += 4;
            Array.Reverse(rawData, curPos, 2);
            _codecType = BitConverter.ToUInt16(rawData, curPos); curPos += 2;
            Array.Reverse(rawData, curPos, 2);
            UInt16 width = BitConverter.ToUInt16(rawData, curPos); curPos += 2;
            Array.Reverse(rawData, curPos, 2);
            UInt16 height = BitConverter.ToUInt16(rawData, curPos); curPos += 2;
            UInt64 timestamp = BitConverter.ToUInt64(rawData, curPos); curPos += 8;
            UInt64 extTimestamp = BitConverter.ToUInt64(rawData, curPos); curPos += 8;
            UInt32 reserved = BitConverter.ToUInt32(rawData, curPos); curPos += 4;
            return true;
        }
    }
}
