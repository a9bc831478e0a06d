// Stand-in for the user-permission service (CalroVex.PublicInterfaces.Guardian): a current user
// whose settings are switched on and off by the program, raising SettingChanged. It starts with
// every setting off.
using System;
using System.Collections.Generic;

namespace CalroVex.PublicInterfaces.Guardian
{
    public interface ISetting
    {
        Guid ItemId { get; }
    }

    public interface ISettingChangedArgs
    {
        ISetting NewSetting { get; }
    }

    public interface IGuardianUser
    {
        event EventHandler<ISettingChangedArgs> SettingChanged;

        bool IsEnabled(ISetting setting);
    }

    public interface IGuardian
    {
        IGuardianUser CurrentUser { get; }
    }

    public class Setting : ISetting
    {
        public Setting(Guid itemId)
        {
            ItemId = itemId;
        }

        public Guid ItemId { get; }
    }

    public static class SettingConstants
    {
        public static readonly Guid AnalyzeDataSettingGuid = new Guid("a1e4c7b0-2f3d-4b6a-8c9e-0d1f2a3b4c03");
        public static readonly Guid GenerateReportFromTemplateSettingGuid = new Guid("b2f5d8c1-3a4e-4c7b-9dae-1e2a3b4c5d04");
        public static readonly ISetting AnalyzeDataSetting = new Setting(AnalyzeDataSettingGuid);
        public static readonly ISetting GenerateReportFromTemplateSetting = new Setting(GenerateReportFromTemplateSettingGuid);
    }

    public class SettingChangedArgs : ISettingChangedArgs
    {
        public SettingChangedArgs(ISetting newSetting)
        {
            NewSetting = newSetting;
        }

        public ISetting NewSetting { get; }
    }

    public class GuardianUser : IGuardianUser
    {
        private readonly HashSet<Guid> _enabled = new HashSet<Guid>();

        public event EventHandler<ISettingChangedArgs> SettingChanged;

        public bool IsEnabled(ISetting setting) => _enabled.Contains(setting.ItemId);

        public void SetEnabled(ISetting setting, bool enabled)
        {
            if (enabled)
            {
                _enabled.Add(setting.ItemId);
            }
            else
            {
                _enabled.Remove(setting.ItemId);
            }

            SettingChanged?.Invoke(this, new SettingChangedArgs(setting));
        }
    }

    public class Guardian : IGuardian
    {
        public IGuardianUser CurrentUser { get; } = new GuardianUser();
    }
}
