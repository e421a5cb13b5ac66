/*
 * Compresses and expands a stream in independent 4096-byte blocks with a bit-packed LZ77 scheme.
 * Within a block the first three bytes are written as plain 8-bit values. Each later position
 * becomes either a 9-bit literal (a 0 bit and the byte) or a 24-bit match (a 1 bit, a 12-bit start
 * inside the same block and an 11-bit length). Bits gather in an integer buffer with a pending-bit
 * count that carries across blocks; whole bytes are flushed from its top and getRightByte trims
 * off the flushed bits. unzipData mirrors this layout, so both sides must agree on block size and
 * field widths.
 */
using System;
using System.Linq;

using System.IO;

namespace USBHIDControl
{
    public class lz77
    {

        //压缩
        public void zipData(Stream sourceStream, Stream targetStream)
        {
            int p; //p为数据流的开头, 设p=0,滑动窗口中将数据的第一个位置定为0 。设 i = 0.
            int i, t, maxLength, maxStart;//设最大匹配长度初始化为3，起始位置初始化为-1。
            int bufferLength = (int)sourceStream.Length;//获取数据的大小

            int readBytes = 0;
            byte[] dataBuffer = new byte[4096];//每次读取数据块为4096
            //writeBuffer[0]的为标志得知为无标志。
            byte[] writeBuffer = new byte[8092];//写入数据MAX 8+9+9+9+9+9+9+9+6 =8092
            // For each position, the index of the next later position in the block holding the
            // same byte, or 4096 when none follows; the match search uses it to skip ahead.
            int[] nextSame = new int[4096];//记录相同的量。

            int cursorNowByte; //此时在writeBuffer的光标
            bool sameOne, isNextSame;//是否相同,是否两位后相同
            // s counts the low bits of buff not yet written; every flush brings it below 8, so at
            // most 7 bits carry from one block to the next.
            byte s = 0;
            int buff = 0;
            // Each pass compresses one block; its output bytes collect in writeBuffer and are
            // written in one call at the end of the pass.
            while ((readBytes = sourceStream.Read(dataBuffer, 0, 4096)) > 0)
            {
                // A block this short goes straight to the stream, first three bytes plain and the
                // rest as 9-bit literals, and compression stops after it.
                if (readBytes < 6)
                { //(假设差异数匹配，无法了解将读取哪些)
                    for (int k = 0; k < Math.Min(3, readBytes); k++)
                    {
                        buff = (buff << 8) + dataBuffer[k];
                        targetStream.WriteByte((byte)(buff >> s));
                        buff = getRightByte(buff, s);
                    }
                    for (int k = 3; k < readBytes; ++k)
                    {
                        buff = (buff << 9) + dataBuffer[k];
                        s += 9;
                        while (s >= 8)
                        {
                            targetStream.WriteByte((byte)((buff >> (s -= 8)) << 24 >> 24));
                        }
                        buff = getRightByte(buff, s);
                    }
                    break;
                }

                // Quadratic scan per block, up to about 8 million byte comparisons for a full
                // block.
                for (int i2 = 0; i2 < readBytes; ++i2)
                {
                    for (int j = i2 + 1; j < readBytes; ++j)
                    {

                        nextSame[i2] = 4096;
                        if (dataBuffer[i2] == dataBuffer[j])
                        {
                            nextSame[i2] = j;
                            break;
                        }
                    }
                }
                // The first three bytes have no earlier data to match, so each is emitted as 8
                // bits; each write takes the top 8 bits, including pending ones, and leaves s bits
                // behind.
                buff = (buff << 8) + dataBuffer[0];
                writeBuffer[0] = (byte)(buff >> s);
                buff = getRightByte(buff, s);
                buff = (buff << 8) + dataBuffer[1];
                writeBuffer[1] = (byte)(buff >> s);
                buff = getRightByte(buff, s);
                buff = (buff << 8) + dataBuffer[2];
                writeBuffer[2] = (byte)(buff >> s);
                buff = getRightByte(buff, s);

                i = 3; p = 0;//数据的开头
                maxLength = 3;
                maxStart = -1;
                t = 0;
                cursorNowByte = 2;//从index 2开始写入数据

                while (readBytes - 3 >= i)
                {//buffer结尾部少于3个字节则无法提供重复小
                    // A candidate source p must end before i, so a match never overlaps the bytes
                    // it encodes, and the target must fit in the block. A p of 4096 from nextSame
                    // fails the first test and ends the search.
                    while (p + maxLength <= i && i + maxLength <= readBytes)
                    {//如果匹配部份得到缓冲开头 and 重复部份未包含在缓冲尾
                        sameOne = true;
                        if (dataBuffer[p] == dataBuffer[i])
                        {//缓冲起始与重复部份的第一个字符是相同的
                            isNextSame = true;
                            for (int j = 1; j < maxLength; ++j)
                            {
                                if (dataBuffer[p + j] != dataBuffer[i + j])
                                {//依次判断之后的字符是否相同，是则顺次移动，否则退出
                                    sameOne = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            sameOne = false;
                            isNextSame = false;
                        }

                        // If the first byte matched but a later one differed, p jumps to the next
                        // occurrence of that byte; if the first byte differed, p advances by one.
                        if (!sameOne)
                        {
                            if (isNextSame)
                            {
                                p = nextSame[p];  //跳到下一个相同的标志位置
                            }
                            else
                            {
                                ++p; //开始向左移动
                            }


                        }
                        else
                        {//重复部份与缓冲部份匹配,现在得到重复的字节数
                            // Extends the match up to 1024 bytes, which fits the 11-bit length
                            // field, stopping when the source reaches i or the target reaches the
                            // block end.
                            while (p + maxLength != i && i + maxLength != readBytes && maxLength < 1024)
                            {
                                if (dataBuffer[p + maxLength] == dataBuffer[i + maxLength])
                                {
                                    ++maxLength;//重复字节数，然后存储
                                }
                                else
                                {
                                    break;//不相同退出
                                }
                            }
                            maxStart = p;
                            t = maxLength;
                            p = nextSame[p];
                            // Raising maxLength by one means a later candidate must be strictly
                            // longer to replace this one, so the first longest match wins.
                            ++maxLength;
                        }
                    }//up while
                    if (maxStart == -1)
                    {//i到bufferLength间没有匹配的长整形
                        // Literal: shifting by 9 leaves a 0 flag bit above the byte. E.g. with s =
                        // 0 and byte 0x41, buff = 0x41 and s = 9; the flush writes 0x20 and keeps
                        // the low bit 1 with s = 1.
                        buff = (buff << 9) + dataBuffer[i];
                        s += 9;
                        ++i;
                    }
                    else
                    {//有匹配部分
                        // Match token of 1 + 12 + 11 bits, e.g. start 5 and length 4 give 1
                        // 000000000101 00000000100. With at most 7 pending bits the buffer then
                        // holds at most 31 bits, so the int does not overflow.
                        buff = (((((buff << 1) + 1) << 12) + maxStart) << 11) + t;
                        s += 1 + 12 + 11;
                        i += t;
                    }
                    while (s >= 8)//足够8位的有符号数，就输出到数据流
                    {
                        // Writes the top 8 pending bits; the shift pair keeps only the low 8 bits
                        // before the byte cast.
                        writeBuffer[++cursorNowByte] = (byte)((buff >> (s -= 8)) << 24 >> 24);
                    }
                    buff = getRightByte(buff, s); //获取丢出高八位的数据流

                    p = 0;
                    maxLength = 3;
                    maxStart = -1;
                    t = 0;
                }//end while
                // Fewer than three remaining bytes cannot start a match, so they become literals;
                // each adds 9 bits, and every whole byte is flushed, leaving s below 8.
                for (int k = i; k < readBytes; ++k)
                {
                    buff = (buff << 9) + dataBuffer[k];
                    s += 9;
                    while (s >= 8)
                        writeBuffer[(++cursorNowByte)] = (byte)(buff >> (s -= 8));
                    buff = getRightByte(buff, s);
                }

                    // Writes bytes 0..cursorNowByte: the three plain bytes plus every flushed token
                    // byte.
                    targetStream.Write(writeBuffer, 0, cursorNowByte+1);
            }
            //最后一个格式是1000 0000，需要便抹掉它
            if(s != 0)
                targetStream.WriteByte((byte)(buff << 8-s));

            //无文件操作。
        }
        /// <summary>
        /// Reads the whole compressed stream into memory, then rebuilds one block at a time in
        /// dataBuffer, with index 0 as the block start because match offsets count from there. A
        /// block ends when 4096 bytes are produced, or when input runs out with fewer than 9
        /// pending bits, too few for even a literal, so final padding bits are skipped.
        /// </summary>
        public void unzipData(Stream sourceStream, Stream targetStream)
        {
            uint offset = 0, length = 0; //距开头的偏移和长度
            int bufferLength = (int)sourceStream.Length;
            byte[] dataBuffer = new byte[4096];
            byte[] read_buff = new byte[bufferLength];
            int i = -1,p=-1;
            byte s = 0;
            uint buff = 0;
            sourceStream.Read(read_buff, 0, bufferLength);
            // A block starts while a whole byte is left in the pending bits and the unread input;
            // the final padding is shorter.
            while (s + 8 * (bufferLength - 1 - i) >= 8)
            {
                // Three plain bytes open each block, mirroring zipData; a last block may hold
                // fewer. Pending bits come first, so a byte is read only when fewer than 8 are left.
                for (p = -1; p < 2 && s + 8 * (bufferLength - 1 - i) >= 8; )
                {
                    if (s < 8)
                    {
                        buff = (buff << 8) + read_buff[++i];
                        s += 8;
                    }
                    dataBuffer[++p] = (byte)(buff >> (s -= 8));
                    buff = getRightByte(buff, s);
                }

                while (p < 4095)
                {
                    // Refills until at least 24 bits are pending, enough for a full match token,
                    // or the input ends.
                    while (s < 24 && i < bufferLength - 1)
                    {
                        //24位的是标志-(1)+向后偏移(12)+重复的长度(11)
                        buff = (buff << 8) + read_buff[++i];
                        s += 8;
                    }

                    if (i == bufferLength - 1 && s < 9)
                        break;

                    // Tests the flag, the highest of the s pending bits.
                    if ((buff >> (s - 1)) == 0)
                    {//移动s的精度以记录1位的数据

                        --s;
                        buff = getRightByte(buff, s);
                        // With the flag dropped, the shift pair takes the top 8 of the s bits as
                        // the literal byte.
                        dataBuffer[++p] = (byte)(buff << 32 - s >> 24);
                        s -= 8;
                        buff = getRightByte(buff, s);
                    }
                    else
                    {//首位为1代表需要以独立的长度和偏移进行读取参数记录
                        --s;
                        buff = getRightByte(buff, s);
                        // Offset and length are read from the top of the pending bits; each read
                        // is followed by getRightByte to drop the bits just used.
                        offset = buff >> (s -= 12);

                   
                        buff = getRightByte(buff, s);
                        length = buff >> (s -= 11);
                    
                        buff = getRightByte(buff, s);

                        // Copies byte by byte from earlier in this block; zipData never lets a
                        // match source reach its target, so every copied byte is already filled.
                        for (int j = 0; j < length; ++j)
                        {
                            dataBuffer[++p] = dataBuffer[offset + j];
                        }
                    }
                } 
                
                // Writes the rebuilt block; the outer loop then starts the next block with three
                // plain bytes.
                targetStream.Write(dataBuffer, 0, p+1);
            }

        }
        //得取数据24位的高8位数(相当于)
        //return dataLine << 32-s>>24的意思是:
        //表示dataLine到最高位时有s位数
        //首先让dataline向左移动32-s位，将数据偏移到最左边,
        // 然后向右移动24位,将数据移动到最右边 。
        private static int getLeftByte(int dataLine, int s)
        {
            // Moves bit s-1 to bit 31, then shifts right by 24, leaving the top 8 of the s low
            // bits. The shift is arithmetic here, so when bit s-1 is set the higher bits of the
            // result are set too.
            return dataLine << 32 - s >> 24;
        }
        private static uint getLeftByte(uint dataLine, int s)
        {
            // Same extraction with a logical shift, e.g. s = 12 and 0xABC give 0xAB.
            return dataLine << 32 - s >> 24;
        }


        //得取数据24位的低8位数
        // return dataLine << 32- s >> 24的意思是:
        // 首先让dataline向左移动32-s位，将数据偏移到最左边,
        // 然后向右移动32位,将数据移动到最右边,达到保留左边5个位
       //S表示的dataLine占24位的二进制位数
        private static int getRightByte(int dataLine, int l)
        {
            // C# takes a shift count of 32 modulo 32, so without this case the value would come
            // back unchanged instead of empty.
            if (l == 0)
            {
                return 0;
            }
            // Shifts out everything above the low l bits and back. The right shift is arithmetic,
            // so when bit l-1 is 1 the upper bits come back set, e.g. 0x1FF with l = 9 gives -1.
            // zipData only casts bits below s+8 to bytes and adds token fields into cleared low
            // bits, so those upper bits never reach the output.
            return dataLine << 32 - l >> 32 - l;
        }

        private static uint getRightByte(uint dataLine, int l)
        {
            if (l == 0)
            {
                return 0;
            }
            // Same trim with a logical shift, e.g. 0xABC with l = 8 gives 0xBC.
            return dataLine << 32 - l >> 32 - l;
        }
    }
}
