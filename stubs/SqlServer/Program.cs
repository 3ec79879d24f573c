// Stands in for SQL Server for ConsoleApplication1: answers as much TDS 7.4 on 127.0.0.1:1433 as
// SqlClient needs to log in and run LINQ to SQL's queries, and hands each query to an in-memory
// SQLite database loaded from the .sql script given as argument.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

class Program
{
    static readonly SqliteConnection database = new SqliteConnection("Data Source=:memory:");
    static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    static void Main(string[] args)
    {
        database.Open();
        var script = database.CreateCommand();
        script.CommandText = File.ReadAllText(args[0]);
        script.ExecuteNonQuery();
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    // Answers one client's messages until it goes away.
    static void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            while (true)
            {
                var message = Receive(stream, out byte type);
                var reply = new BinaryWriter(new MemoryStream());
                if (type == 0x12)
                {
                    // PRELOGIN: VERSION 11.0, ENCRYPTION NOT_SUP
                    reply.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 0x02 });
                }
                else if (type == 0x10)
                {
                    var name = Encoding.Unicode.GetBytes("SqlServer");
                    reply.Write((byte)0xAD);
                    reply.Write((ushort)(10 + name.Length));
                    // The login is acknowledged without any check of the user name or password,
                    // whereas SQL Server verifies credentials before it answers a login.
                    reply.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(name.Length / 2) });
                    reply.Write(name);
                    reply.Write(new byte[] { 11, 0, 0, 0 });
                    reply.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
                    reply.Write(collation);
                    reply.Write((byte)0);
                    Done(reply, 0);
                }
                else
                {
                    int headers = BitConverter.ToInt32(message, 0);
                    var command = database.CreateCommand();
                    if (type == 0x01)
                    {
                        command.CommandText = Encoding.Unicode.GetString(message, headers, message.Length - headers);
                    }
                    else
                    {
                        // RPC sp_executesql: statement, parameter declarations, then @p0...
                        var reader = new BinaryReader(new MemoryStream(message, headers, message.Length - headers));
                        reader.ReadBytes(6);
                        for (int index = 0; reader.BaseStream.Position < reader.BaseStream.Length; index++)
                        {
                            var name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                            reader.ReadByte();
                            var value = ReadValue(reader);
                            if (index == 0)
                            {
                                command.CommandText = (string)value;
                            }
                            else if (index > 1)
                            {
                                // The parameter declarations at index 1 are skipped and the values
                                // are bound by name alone, whereas SQL Server checks them against
                                // the declarations.
                                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                            }
                        }
                    }
                    // If SQLite rejects the statement, the exception ends Serve and closes the
                    // connection, whereas SQL Server sends an error message to the client and
                    // keeps the session open.
                    Execute(command, reply);
                }
                Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
            }
        }
    }

    // Joins a message's packets; throws at the end of the stream.
    static byte[] Receive(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            message.Write(payload);
        }
        while ((header[1] & 0x01) == 0);
        type = header[0];
        return message.ToArray();
    }

    static void Send(Stream stream, byte[] message)
    {
        for (int offset = 0; ; offset += 4088)
        {
            int length = Math.Min(4088, message.Length - offset);
            bool last = offset + length == message.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
            stream.Write(message, offset, length);
            if (last)
            {
                return;
            }
        }
    }

    static object ReadValue(BinaryReader reader)
    {
        byte type = reader.ReadByte();
        if (type == 0x26)
        {
            reader.ReadByte();
            switch (reader.ReadByte())
            {
                case 0: return null;
                case 1: return reader.ReadByte();
                case 2: return reader.ReadInt16();
                case 4: return reader.ReadInt32();
                default: return reader.ReadInt64();
            }
        }
        if (type != 0xE7)
        {
            // Only these two parameter types are read; any other type throws here, whereas SQL
            // Server accepts many more.
            throw new NotSupportedException("TDS type " + type);
        }
        int maxLength = reader.ReadUInt16();
        reader.ReadBytes(5);
        if (maxLength != 0xFFFF)
        {
            int length = reader.ReadUInt16();
            return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
        }
        if (reader.ReadUInt64() == ulong.MaxValue)
        {
            return null;
        }
        var text = new MemoryStream();
        for (int chunk; (chunk = reader.ReadInt32()) != 0; )
        {
            text.Write(reader.ReadBytes(chunk));
        }
        return Encoding.Unicode.GetString(text.ToArray());
    }

    // COLMETADATA, a ROW per row and DONE: INT columns as INTN(4), the rest as NVARCHAR.
    static void Execute(SqliteCommand command, BinaryWriter reply)
    {
        lock (database)
        using (var reader = command.ExecuteReader())
        {
            var isInt = new bool[reader.FieldCount];
            if (reader.FieldCount > 0)
            {
                reply.Write((byte)0x81);
                reply.Write((ushort)reader.FieldCount);
            }
            for (int column = 0; column < reader.FieldCount; column++)
            {
                isInt[column] = reader.GetDataTypeName(column).StartsWith("INT", StringComparison.OrdinalIgnoreCase);
                reply.Write(0);
                reply.Write((ushort)0x0001);
                if (isInt[column])
                {
                    reply.Write(new byte[] { 0x26, 4 });
                }
                else
                {
                    reply.Write((byte)0xE7);
                    reply.Write((ushort)8000);
                    reply.Write(collation);
                }
                var name = Encoding.Unicode.GetBytes(reader.GetName(column));
                reply.Write((byte)(name.Length / 2));
                reply.Write(name);
            }
            long rows = 0;
            for (; reader.Read(); rows++)
            {
                reply.Write((byte)0xD1);
                for (int column = 0; column < reader.FieldCount; column++)
                {
                    if (isInt[column])
                    {
                        reply.Write((byte)(reader.IsDBNull(column) ? 0 : 4));
                        if (!reader.IsDBNull(column))
                        {
                            reply.Write(reader.GetInt32(column));
                        }
                    }
                    else if (reader.IsDBNull(column))
                    {
                        reply.Write((ushort)0xFFFF);
                    }
                    else
                    {
                        var value = Encoding.Unicode.GetBytes(reader.GetString(column));
                        reply.Write((ushort)value.Length);
                        reply.Write(value);
                    }
                }
            }
            Done(reply, rows);
        }
    }

    static void Done(BinaryWriter reply, long rows)
    {
        reply.Write((byte)0xFD);
        reply.Write((ushort)0x0010);
        reply.Write((ushort)0x00C1);
        reply.Write(rows);
    }
}
