/*
 * Turns each line of a text file, blank ones included, into one ZipSourceData, kept in file order
 * in Datas.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DoPatch.Tables
{
    public class ZipSourceTable
    {
        public List<Data.ZipSourceData> Datas { get { return _Datas; } }
        List<Data.ZipSourceData> _Datas = new List<Data.ZipSourceData>();
        public ZipSourceTable(String path)
        {
            // The using block closes the reader even when a line fails to parse.
            using(StreamReader sr = new StreamReader(path))
            {
                String data;
                while((data = sr.ReadLine()) != null)
                {
                    _Datas.Add(new Data.ZipSourceData(data));
                }
            }
        }
    }
}
