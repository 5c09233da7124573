// Stand-in for the maker's file attachments (eBook CLS_FileAttach, CLS_FileAttachInfo): the table
// ArchivosAdjuntos (Id, AttachDate, IdSec, ProgramSec, FileName, FileData, ContentType).
using System;
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_FileAttachInfo
    {
        public int Id { get; set; }
        public DateTime AttachDate { get; set; }
        public int IdSec { get; set; }
        public string ProgramSec { get; set; }
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
        public string ContentType { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_FileAttach
    {
        public string ConnectionString { get; set; } = CONFIG.SystemConnectionString;

        static DataTable Files(DataSet ds) => SqlHelper.Table(ds, "ArchivosAdjuntos", "Id:int", "AttachDate:date", "IdSec:int", "ProgramSec", "FileName", "FileData:bytes", "ContentType");

        /// <summary>The attachment of that Id, with its bytes when asked; null when missing.</summary>
        public CLS_FileAttachInfo GetFileAttach(int id, bool withData)
        {
            DataRow r = Files(SqlHelper.Open(ConnectionString)).AsEnumerable().FirstOrDefault(x => x.Field<int>("Id") == id);
            if (r == null) return null;
            return new CLS_FileAttachInfo
            {
                Id = id,
                AttachDate = r.Field<DateTime?>("AttachDate") ?? DateTime.MinValue,
                IdSec = r.Field<int?>("IdSec") ?? 0,
                ProgramSec = r.Field<string>("ProgramSec"),
                FileName = r.Field<string>("FileName"),
                FileData = withData ? r.Field<byte[]>("FileData") : null,
                ContentType = r.Field<string>("ContentType")
            };
        }

        /// <summary>Stores the attachment as a new row; returns its Id.</summary>
        public int Save(CLS_FileAttachInfo info)
        {
            DataSet ds = SqlHelper.Open(ConnectionString);
            DataRow row = Files(ds).Rows.Add(null, info.AttachDate, info.IdSec, info.ProgramSec, info.FileName, info.FileData, info.ContentType);
            SqlHelper.Save(ConnectionString, ds);
            return row.Field<int>("Id");
        }
    }
}
