/*
 * Contract for saving, loading and deleting one stored object of type T.
 */
using System.Xml.Serialization;
using UnityEngine;


namespace MelteLor.Platforms {
    public interface IIOHandler<T> {
        void save(T obj);
        void load();
        void deleteFile();
        T file { get; }
        bool done { get; }
        string filename { get; }
    }
}
