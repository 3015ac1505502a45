/*
 * Declares the host a client runs in (VS, SHELL, MSSCCI), its Advanced or Basic mode, and the
 * provider interfaces through which it gets its language, application data folder, save strategies
 * and notifications.
 */
using System;

namespace com.ibm.team.foundation.core.client
{
    public enum ClientContext
    {
        VS,
        SHELL,
        MSSCCI
    }

    public interface ILanguageProvider
    {
        String GetLanguage();
    }

    public interface IApplicationPreferencesStore
    {
        String ApplicationDataFolder { get; }
    }


    public interface ISaveStrategyProvider
    {
        ISaveStrategy CreateSaveStrategy();
    }

    public interface ISaveStrategy
    {
        void Save(Delegate methodToRun, Object[] parms);
        void Apply();
        void Clear();
    }

    public interface INotificationProvider
    {
        void SetNotification(data.NotificationData data);
    }


    public enum ModeOfOperation
    {
        Advanced,
        Basic
    }
}
