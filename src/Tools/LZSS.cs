/*
 * Compresses and decompresses byte arrays with LZSS over a 4096-byte ring buffer, and stores the
 * uncompressed length in a 7-byte header that decoding checks at the end. Encode fills the ring
 * with spaces and keeps every string position in binary search trees, one per first byte, to find
 * the longest earlier match. It writes groups made of one flag byte and up to eight items, each a
 * literal byte or a two-byte reference. Decode replays the same ring from the same space-filled
 * start, so both sides must use the same constants and fill byte. All work goes through the single
 * Instance, whose buffers every call reuses, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DoPatch.Tools
{
    /// <summary>
    /// LZSS壓縮演算法的實作 
    /// 無損資料壓縮演算法，必須使用者可以把壓縮的檔案還原到原始狀態的特性。
    /// </summary>
    public class LZSS
    {
        #region Members

        //リングバッファのサイズ
        private const int LZSS_N = 4096;
        //先読の長さ
        private const int LZSS_F = 18;
        //マッチさせる長さの閾値
        private const int THRESHOLD = 2;

        // 木の終端
        private const int LZSS_NIL = LZSS_N;
        // エンコードファイルサイス
        private ulong m_textsize;
        // デコードファイルサイス
        private ulong m_codesize;
        private ulong m_printcount;

        // リングバッファ
        protected byte[] m_text_buf = new byte[LZSS_N + LZSS_F - 1];
        // m_dad[]の子
        protected int[] m_lson = new int[LZSS_N + 1];
        // m_dad[]の子
        protected int[] m_rson = new int[256 + LZSS_N + 1];
        // 親ノード
        protected int[] m_dad = new int[LZSS_N + 1];
        // マッチした位置
        protected int m_match_position;
        // マッチしたサイズ
        protected int m_match_length;

        #endregion

        #region Singleton(モノグラム<一定のキャパシテ>)

        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        private static LZSS _Instance = null;

        /// <summary>
        /// 唯一のインスタンスを返す
        /// </summary>
        /// <returns></returns>
        public static LZSS Instance
        {
            get
            {
                // The instance is created on first access and then shared by every caller.
                if (null == _Instance)
                    _Instance = new LZSS();

                return _Instance;
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private LZSS()
        {
        }

        #region private method


        /// <summary>
        /// Baackテーブル初期化
        /// </summary>
        private void InitTree()
        {
            // 負のインデックスは見ないから初期化は最大値+1から
            for (int i = LZSS_N + 1; i <= LZSS_N + 256; ++i)
                m_rson[i] = LZSS_NIL;	// 木の根
            // Roots live in m_rson at LZSS_N+1 through LZSS_N+256, one for each first byte. An
            // m_dad entry of NIL marks a position as outside every tree, which DeleteNode uses to
            // skip it.
            for (int i = 0; i < LZSS_N; ++i)
                m_dad[i] = LZSS_NIL;	// 親ノードを初期化
        }


        /// <summary>
        /// 実際のトライノードに値を登録する
        /// </summary>
        /// <param name="r"></param>
        private void InsertNode(int r)
        {
            // テンポラリnodeを初期化
            int q = 1;
            // p starts at the root for the first byte of the string at r. q=1 makes the first step
            // go right, into the root's only link.
            int p = m_text_buf[r] + LZSS_N + 1;

            // r starts as a leaf. m_match_length is reset so that Encode sees the longest match
            // found during this walk.
            m_rson[r] = LZSS_NIL; m_lson[r] = LZSS_NIL; m_match_length = 0;
            while (true)
            {
                // nodeを末端まで渡り歩く
                if (q >= 0)
                {
                    // q holds the sign of the last byte difference: zero or positive walks right,
                    // negative walks left. Reaching a NIL link inserts r there as a new leaf.
                    if (m_rson[p] != LZSS_NIL)
                        p = m_rson[p];
                    else
                    {
                        m_rson[p] = r;
                        m_dad[r] = p;
                        return;
                    }
                }
                else
                {
                    if (m_lson[p] != LZSS_NIL)
                        p = m_lson[p];
                    else
                    {
                        m_lson[p] = r;
                        m_dad[r] = p;
                        return;
                    }
                }

                // マッチングチェック
                int i = 1;
                // Compares bytes 1 to F-1, since byte 0 is equal in every node of this tree. The
                // F-1 extra bytes at the end of m_text_buf let r+i and p+i run past LZSS_N without
                // masking.
                for (i = 1; i < LZSS_F; ++i)
                    if ((q = m_text_buf[r + i] - m_text_buf[p + i]) != 0)
                        break;

                // Only a strictly longer match moves the match position. A full LZSS_F-byte match
                // ends the walk.
                if (i > m_match_length)
                {
                    m_match_position = p;
                    if ((m_match_length = i) >= LZSS_F)
                        break;
                }
            }

            // On a full match, r takes p's place in the tree, with p's parent and both children.
            // The tree never holds two identical F-byte strings.
            m_dad[r] = m_dad[p]; m_lson[r] = m_lson[p]; m_rson[r] = m_rson[p];
            // When a child is NIL, this writes into m_dad[LZSS_NIL], which is why m_dad has
            // LZSS_N+1 entries.
            m_dad[m_lson[p]] = r; m_dad[m_rson[p]] = r;
            if (m_rson[m_dad[p]] == p)
                m_rson[m_dad[p]] = r;
            else
                m_lson[m_dad[p]] = r;

            m_dad[p] = LZSS_NIL;
        }

        /// <summary>
        /// 使用したツリーをDADのnodeから削除
        /// </summary>
        /// <param name="p"></param>
        private void DeleteNode(int p)
        {
            int q;

            // Positions that were never inserted, or were already replaced, are skipped.
            if (m_dad[p] == LZSS_NIL)
                return;

            // 入れ替える子を選択
            if (m_rson[p] == LZSS_NIL)
                q = m_lson[p];
            else if (m_lson[p] == LZSS_NIL)
                q = m_rson[p];
            else
            {
                // With two children, q becomes the largest node in p's left subtree. If that node
                // lies below p's left child, it is unlinked first, its left subtree takes its
                // place, and it adopts p's left subtree.
                q = m_lson[p];
                if (m_rson[q] != LZSS_NIL)
                {
                    // 右側のセルを選んだ方が効率が良い
                    do { q = m_rson[q]; } while (m_rson[q] != LZSS_NIL);
                    m_rson[m_dad[q]] = m_lson[q]; m_dad[m_lson[q]] = m_dad[q];
                    m_lson[q] = m_lson[p]; m_dad[m_lson[p]] = q;
                }
                // q adopts p's right subtree, and the lines below hang q where p was, which keeps
                // the tree's order.
                m_rson[q] = m_rson[p]; m_dad[m_rson[p]] = q;
            }

            m_dad[q] = m_dad[p];

            if (m_rson[m_dad[p]] == p)
                m_rson[m_dad[p]] = q;
            else
                m_lson[m_dad[p]] = q;

            m_dad[p] = LZSS_NIL;
        }

        #endregion

        #region public method

        /// <summary>
        /// ファイルの圧縮
        /// </summary>
        /// <param name="inputFileNameForEncode"></param>
        /// <param name="outputFileNameForEncode"></param>
        public void EncodeFile(string inputFileNameForEncode, string outputFileNameForEncode)
        {
            // The whole input is read into memory. The output file is created or truncated even
            // when only the header gets written.
            byte[] ReadBytes = File.ReadAllBytes(inputFileNameForEncode);

            List<byte> WriteBytes;
            Encode(ReadBytes, out WriteBytes);

            using (BinaryWriter writer = new BinaryWriter(File.Open(outputFileNameForEncode, FileMode.Create)))
            {
                writer.Write(WriteBytes.ToArray());
            }
        }

        /// <summary>
        /// ファイルの圧縮
        /// </summary>
        /// <param name="ReadBytes">圧縮対象のバイナリ配列</param>
        /// <param name="WriteBytes">圧縮結果のバイナリ配列</param>
        public void Encode(byte[] ReadBytes, out List<byte> WriteBytes)
        {
            #region 圧縮処理

            // r is where the lookahead starts in the ring (4078), and s is the oldest position,
            // which is overwritten next. Both advance together modulo LZSS_N.
            int r = LZSS_N - LZSS_F, s = 0;
            int len = 0;
            // The 17 bytes hold one flag byte plus eight items of at most two bytes each.
            byte[] code_buf = new byte[17];

            //暗号化されたバイナリ配列
            WriteBytes = new List<byte>();
            //暗号化した結果(まずはファイルサイズを含むbyteを配列へ格納)
            byte[] size_convert = BitConverter.GetBytes((UInt32)(ReadBytes.Length));
            //カウンター
            int init_position = 0;

            //ヘッダーを格納
            WriteBytes.Add(0x05);
            // The header is two fixed bytes, the input length as a UInt32 in BitConverter's byte
            // order, and one more fixed byte. Decode starts reading items at offset 7.
            WriteBytes.Add(0x16);
            for (int i = 0; i < size_convert.Length; i++)
            {
                WriteBytes.Add(size_convert[i]);
            }
            WriteBytes.Add(0x5a);

            //圧縮処理
            {
                m_printcount = 0;

                int i;

                int text_file_size = 0;
                // 木の初期化
                InitTree();

                // Byte 0 of code_buf is the flag byte, so items start at index 1, and mask starts
                // at flag bit 0.
                code_buf[0] = 0;
                byte mask = 1;
                int code_buf_ptr = 1;

                // m_text_bufを初期化 半角スペースを挿入
                for (i = s; i < r; ++i)
                    m_text_buf[i] = 0x20;

                //先見の長さの取得　
                for (len = 0; len < LZSS_F; ++len)
                {
                    //ここでバイナリ配列のファイルサイズを超えていないか比較
                    if (init_position == ReadBytes.Length)
                        break;

                    //先見の長さ分を取得し格納
                    byte readByte = ReadBytes[init_position++];
                    // Up to LZSS_F bytes are loaded as the first lookahead. A shorter input leaves
                    // len below 18.
                    m_text_buf[r + len] = readByte;
                }

                // 合計ファイルサイズの取得
                m_textsize = (ulong)(text_file_size = len);
                // For empty input WriteBytes holds only the 7-byte header, which Decode accepts as
                // a zero-length result.
                if (text_file_size == 0)
                {
                    return;
                }

                //ノードを登録する
                for (i = 1; i <= LZSS_F; ++i)
                    InsertNode(r - i);
                // Inserting the 18 space-filled strings before r lets early data match the initial
                // fill. Inserting r then sets the first match.
                InsertNode(r);

                // LZSSのアルゴリズム
                do
                {
                    // 長さを越えている場合補正
                    if (m_match_length > len)
                        m_match_length = len;

                    // マッチしたサイズが閾値かそれ以下
                    if (m_match_length <= THRESHOLD)
                    {
                        // A match of THRESHOLD bytes or fewer is sent as one literal, with this
                        // item's flag bit set to 1, and the window moves forward one byte.
                        m_match_length = 1;
                        // マッチビットを更新
                        code_buf[0] |= mask;
                        code_buf[code_buf_ptr++] = m_text_buf[r];
                    }
                    else
                    {
                        // Packs the 12-bit position and the length into two bytes: the low 8
                        // position bits, then the top 4 position bits in the high nibble and the
                        // length minus 3 in the low nibble. Position 0x123 with length 5 gives
                        // 0x23, 0x12.
                        code_buf[code_buf_ptr++] = (byte)m_match_position;
                        code_buf[code_buf_ptr++] = (byte)(((m_match_position >> 4) & 0xf0) | (m_match_length - THRESHOLD - 1));
                    }

                    // mask is a byte, so shifting 0x80 left wraps to 0 after the eighth item,
                    // which flushes the flag byte together with its items.
                    if ((mask <<= 1) == 0)
                    {
                        for (i = 0; i < code_buf_ptr; ++i)
                            //暗号化バイナリ配列に格納
                            WriteBytes.Add(code_buf[i]);

                        m_codesize += (ulong)code_buf_ptr;
                        code_buf[0] = 0;
                        mask = 1;
                        code_buf_ptr = 1;
                    }

                    // The window moves forward by the emitted length. Each new byte replaces the
                    // oldest string at s and its tree node, and inserting the string at the new r
                    // also finds the next match.
                    var last_match_length = m_match_length;
                    for (i = 0; i < last_match_length; ++i)
                    {
                        if (init_position == ReadBytes.Length)
                            break;

                        byte readByte = ReadBytes[init_position++];

                        DeleteNode(s);
                        m_text_buf[s] = readByte;
                        // The first LZSS_F-1 ring bytes are copied after LZSS_N so that InsertNode
                        // can compare across the wrap.
                        if (s < (LZSS_F - 1)) m_text_buf[s + LZSS_N] = readByte;
                        s = (s + 1) & (LZSS_N - 1);
                        r = (r + 1) & (LZSS_N - 1);
                        InsertNode(r);
                    }

                    // Once the input is exhausted, the window still advances but len, the count of
                    // valid lookahead bytes, shrinks. At 0 nothing more is inserted and the do
                    // loop ends.
                    while (i++ < last_match_length)
                    {
                        DeleteNode(s);

                        s = (s + 1) & (LZSS_N - 1);
                        r = (r + 1) & (LZSS_N - 1);

                        if (--len != 0)
                            InsertNode(r);
                    }

                } while (len > 0);

                // 残りのコードを格納
                if (code_buf_ptr > 1)
                {
                    // A partly filled group is written with its flag byte. Its unused flag bits
                    // stay 0, and Decode stops at the end of the input before reading them as
                    // references.
                    for (i = 0; i < code_buf_ptr; i++)
                    {
                        WriteBytes.Add(code_buf[i]);
                    }
                    m_codesize += (ulong)code_buf_ptr;
                }
            }
            #endregion		// 圧縮処理
        }

        /// <summary>
        /// ファイルの解凍
        /// </summary>
        /// <param name="inputFileNameForDecode"></param>
        /// <param name="outputFileNameForDecode"></param>
        /// <returns></returns>
        public bool DecodeToFile(string inputFileNameForDecode, string outputFileNameForDecode)
        {
            byte[] ReadBytes = File.ReadAllBytes(inputFileNameForDecode);

            List<byte> WriteBytes;
            bool result = Decode(ReadBytes, out WriteBytes);

            // The file is written only on success, so a failed decode leaves any existing file at
            // that path unchanged.
            if (result)
            {
                using (BinaryWriter writer = new BinaryWriter(File.Open(outputFileNameForDecode, FileMode.Create)))
                {
                    writer.Write(WriteBytes.ToArray());
                }
            }

            return result;
        }

        public bool DecodeToStream(string inputFileNameForDecode, out Stream outputStream)
        {
            outputStream = null;

            byte[] ReadBytes = File.ReadAllBytes(inputFileNameForDecode);

            List<byte> WriteBytes;
            bool result = Decode(ReadBytes, out WriteBytes);

            if (result)
            {
                // The returned MemoryStream is built over an array copy of the output and starts
                // at position 0.
                outputStream = new MemoryStream(WriteBytes.ToArray());
            }

            return result;
        }

        public bool DecodeToStream(Stream inputStreamForDecode, out Stream outputStream)
        {
            outputStream = null;

            // The stream must report Length and support Seek, because its whole content is read
            // from position 0 into one array.
            byte[] ReadBytes = new byte[inputStreamForDecode.Length];
            //seek to the star position
            inputStreamForDecode.Seek(0, SeekOrigin.Begin);
            int readCount = 0, nowRead;
            // Read can return fewer bytes than requested, so the loop continues until the array is
            // full or the stream ends. A short stream leaves zero bytes at the end of the array.
            while (readCount < ReadBytes.Length && (nowRead = inputStreamForDecode.Read(ReadBytes, readCount, ReadBytes.Length - readCount)) > 0)
            {
                readCount += nowRead;
            }

            List<byte> WriteBytes;
            bool result = Decode(ReadBytes, out WriteBytes);

            if (result)
            {
                outputStream = new MemoryStream(WriteBytes.ToArray());
            }

            return result;
        }

        /// <summary>
        /// ファイルの解凍
        /// </summary>
        /// <param name="ReadBytes">圧縮されたバイナリ配列</param>
        /// <param name="WriteBytes">解凍結果のバイナリ配列</param>
        public bool Decode(byte[] ReadBytes, out List<byte> WriteBytes)
        {
            #region 解凍処理
            bool isSuccess = false;
            // Items start after the 7-byte header. Only the first two header bytes are checked
            // here, and the stored length is compared with the output at the end.
            int init_position = 7;

            // デコードファイルサイスの抽出
            WriteBytes = new List<byte>();
            // Input shorter than 7 bytes, or with different leading bytes, returns false with an
            // empty WriteBytes.
            if (ReadBytes.Length >= init_position && ReadBytes[0] == 0x05 && ReadBytes[1] == 0x16)
            {
                byte[] sizeBytes = new byte[4];
                for (int i = 0; i < sizeBytes.Length; i++)
                {
                    sizeBytes[i] = ReadBytes[i + 2];
                }

                //解凍処理
                {

                    uint flags = 0;
                    int i, j, r;

                    // The decoder starts at the same ring position and space fill as Encode, so a
                    // reference into the initial fill expands to spaces.
                    r = LZSS_N - LZSS_F;

                    //文字列初期化
                    Memset(m_text_buf, 0x20, r);

                    for (; ; )
                    {
                        // ビット０の時マッチ符号部を展開
                        if (((flags >>= 1) & 0x100) == 0)
                        {
                            // flags keeps the current flag byte in its low 8 bits with 0xff above
                            // it. Each shift uses one bit, and after eight shifts bit 8 is 0,
                            // which triggers the read of the next flag byte. flags starts at 0, so
                            // the first pass reads one.
                            if (init_position == ReadBytes.Length)
                                break;

                            //読み込み位置の取得
                            byte readByte = ReadBytes[init_position++];
                            //上位バイトをカウンターとして使う
                            flags = readByte | 0xff00u;
                        }

                        // フラグに1が立っていたら、次の文字を配列へ格納
                        if ((flags & 1) != 0)
                        {
                            //ここでバイナリ配列のファイルサイズを超えていないか比較
                            if (init_position == ReadBytes.Length)
                                break;

                            //次の文字を取得
                            byte readByte = ReadBytes[init_position++];

                            //出力
                            WriteBytes.Add(readByte);

                            // Literals also go into the ring so that later references can copy
                            // them.
                            m_text_buf[r++] = readByte;
                            r &= LZSS_N - 1;
                        }
                        else
                        {
                            // Truncated input ends decoding here, and only the length check below
                            // decides the result.
                            if (init_position == ReadBytes.Length)
                                break;
                            i = ReadBytes[init_position++];

                            if (init_position == ReadBytes.Length)
                                break;
                            //次の文字の読み込み位置を取得
                            j = ReadBytes[init_position++];

                            // With bytes 0x23 and 0x12, i becomes 0x123 and j becomes 2 + 2 = 4,
                            // so the k loop copies 5 bytes.
                            i |= (j & 0xf0) << 4;
                            j = (j & 0x0f) + THRESHOLD;

                            //辞書の文字を登録
                            for (int k = 0; k <= j; ++k)
                            {
                                // マッチング文字を取得
                                byte matchChar = m_text_buf[(i + k) & (LZSS_N - 1)];

                                //出力
                                WriteBytes.Add(matchChar);

                                // Each copied byte goes back into the ring before the next one is
                                // read, so a reference that overlaps its own output repeats recent
                                // bytes.
                                m_text_buf[r++] = matchChar;
                                r = r & (LZSS_N - 1);
                            }
                        }
                    }

                    var textsize = BitConverter.ToUInt32(sizeBytes, 0);
                    // Success requires the decoded byte count to equal the stored length. No
                    // checksum of the content is kept.
                    if (textsize == WriteBytes.Count)
                        isSuccess = true;

                }
                #endregion

            }
            return isSuccess;
        }


        #endregion

        #region テンポラリ配列へ数値を代入 
        /// <summary>
        /// テンポラリ配列へ数値を代入 
        /// </summary>
        public static void Memset(byte[] buf, byte val, int size)
        {
            // Fills buf[0] through buf[size-1], so size must not exceed buf.Length.
            for (int i = 0; i < size; ++i)
            {
                buf[i] = val;
            }
        }
        #endregion	// テンポラリバッファ
    }
}
