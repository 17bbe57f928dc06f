/*
 * Exposes read-only license limits, feature flags and holder details, plus operations that change
 * the serial number or activation and report success as bool; Reset returns nothing.
 */
namespace EvroNo.Common.Interfaces {
    public interface ILicense {
        int MaximumConcurrentSessions { get; }
        int MaximumDocuments { get; }
        bool AllowMoreThan10Tags { get; }
        bool AllowMultipleCabinets { get; }
        bool AllowFullSqlServer { get; }
        bool AllowSearchByContents { get; }
        bool AllowEmailFiling { get; }
        bool AllowFileEncryption { get; }
        bool AllowShredOnDelete { get; }

        string Edition { get; }
        string SerialNumber { get; }
        string User { get; }
        string Organization { get; }

        /// <summary>
        /// HasActivation and IsActivated are separate flags that can be read independently.
        /// </summary>
        bool HasActivation { get; }
        bool IsActivated { get; }

        bool ChangeSerialNumber();
        bool Activate();
        bool Deactivate();

        void Reset();
    }
}
