// Stand-in for the game's network package (ZPackage): values written in order into a byte buffer and read
// back in the same order. Also the packing of RPC arguments (RpcArgs) shared by ZRpc, ZRoutedRpc and ZNetView.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public class ZPackage
{
    private readonly MemoryStream m_stream = new MemoryStream();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    /// <summary>A package holding these bytes, read from the start.</summary>
    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public void Write(int data) => m_writer.Write(data);
    public void Write(long data) => m_writer.Write(data);
    public void Write(float data) => m_writer.Write(data);
    public void Write(bool data) => m_writer.Write(data);
    public void Write(string data) => m_writer.Write(data ?? "");

    public void Write(byte[] data)
    {
        m_writer.Write(data.Length);
        m_writer.Write(data);
    }

    public void Write(ZPackage package) => Write(package.GetArray());

    public void Write(Vector3 v)
    {
        m_writer.Write(v.x);
        m_writer.Write(v.y);
        m_writer.Write(v.z);
    }

    public void Write(Quaternion q)
    {
        m_writer.Write(q.x);
        m_writer.Write(q.y);
        m_writer.Write(q.z);
        m_writer.Write(q.w);
    }

    public void Write(ZDOID id)
    {
        m_writer.Write(id.UserID);
        m_writer.Write(id.ID);
    }

    public int ReadInt() => m_reader.ReadInt32();
    public long ReadLong() => m_reader.ReadInt64();
    public float ReadSingle() => m_reader.ReadSingle();
    public bool ReadBool() => m_reader.ReadBoolean();
    public string ReadString() => m_reader.ReadString();

    public byte[] ReadByteArray()
    {
        int length = m_reader.ReadInt32();
        if (length < 0 || length > m_stream.Length - m_stream.Position) throw new EndOfStreamException("Bad byte array length " + length);
        return m_reader.ReadBytes(length);
    }

    public ZPackage ReadPackage() => new ZPackage(ReadByteArray());

    public Vector3 ReadVector3() => new Vector3(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());

    public Quaternion ReadQuaternion() =>
        new Quaternion(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());

    public ZDOID ReadZDOID() => new ZDOID(m_reader.ReadInt64(), m_reader.ReadUInt32());

    /// <summary>Every byte written so far.</summary>
    public byte[] GetArray()
    {
        m_writer.Flush();
        return m_stream.ToArray();
    }

    /// <summary>Moves the read/write position, e.g. SetPos(0) to read a freshly written package.</summary>
    public void SetPos(int pos)
    {
        m_writer.Flush();
        m_stream.Position = pos;
    }
}

/// <summary>Packs RPC arguments into a package and unpacks them by the handler's parameter types.</summary>
internal static class RpcArgs
{
    internal static ZPackage Pack(object[] args)
    {
        var package = new ZPackage();
        foreach (object arg in args ?? Array.Empty<object>())
        {
            switch (arg)
            {
                case int v: package.Write(v); break;
                case long v: package.Write(v); break;
                case float v: package.Write(v); break;
                case bool v: package.Write(v); break;
                case string v: package.Write(v); break;
                case byte[] v: package.Write(v); break;
                case ZPackage v: package.Write(v); break;
                case Vector3 v: package.Write(v); break;
                case Quaternion v: package.Write(v); break;
                case ZDOID v: package.Write(v); break;
                case null: throw new ArgumentNullException(nameof(args), "An RPC argument is null.");
                default: throw new ArgumentException("An RPC cannot carry a " + arg.GetType().Name + ".");
            }
        }
        return new ZPackage(package.GetArray());
    }

    internal static object Read(ZPackage package, Type type)
    {
        if (type == typeof(int)) return package.ReadInt();
        if (type == typeof(long)) return package.ReadLong();
        if (type == typeof(float)) return package.ReadSingle();
        if (type == typeof(bool)) return package.ReadBool();
        if (type == typeof(string)) return package.ReadString();
        if (type == typeof(byte[])) return package.ReadByteArray();
        if (type == typeof(ZPackage)) return package.ReadPackage();
        if (type == typeof(Vector3)) return package.ReadVector3();
        if (type == typeof(Quaternion)) return package.ReadQuaternion();
        if (type == typeof(ZDOID)) return package.ReadZDOID();
        throw new ArgumentException("An RPC cannot carry a " + type.Name + ".");
    }

    /// <summary>
    /// Calls the handler with the sender (its first parameter) and the unpacked arguments. As over a network, a
    /// handler's failure does not reach the caller: it is written to the console.
    /// </summary>
    internal static void Call(string name, Delegate handler, object first, ZPackage package)
    {
        try
        {
            ParameterInfo[] parameters = handler.GetType().GetMethod("Invoke").GetParameters();
            var values = new object[parameters.Length];
            values[0] = first;
            for (int i = 1; i < parameters.Length; i++) values[i] = Read(package, parameters[i].ParameterType);
            handler.DynamicInvoke(values);
        }
        catch (Exception e)
        {
            Exception cause = e is TargetInvocationException { InnerException: not null } ? e.InnerException : e;
            System.Console.Error.WriteLine("RPC " + name + " failed: " + cause);
        }
    }
}
