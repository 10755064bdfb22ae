/*
 * Holds the logon type, user name and password for one logon, limited by the LoginOptions value
 * given at construction. AllowType decides which LogonType values the options permit. The Type,
 * UserName and Password setters check it, or AllowUserInfo, before storing. Once
 * SetNewPasswordMode stores a server result, the type and user name are frozen and the password is
 * checked against that result's required counts.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.ServiceModel;
using VALNOTEC.ProPricer.ServiceModel.Security;

namespace VALNOTEC.ProPricer.Data
{
	public sealed class LogonInfo
	{
		private LoginOptions options;

		private LogonType type;

		private String userName;

		private String password;

		private Boolean newPasswordMode;

		private PPLogonResult ppLogonResult;


		internal LogonInfo(LoginOptions options)
		{
			this.options = options;
			this.userName = String.Empty;
			this.password = String.Empty;

			// Takes the first allowed type in the order Regular, Integrated, Windows;
			// newPasswordMode is still false here, so only the options count. For example,
			// LoginOptions.Windows refuses Regular, so Integrated is chosen.
			this.type = (this.AllowType(LogonType.Regular)) ? LogonType.Regular
				: (this.AllowType(LogonType.Integrated)) ? LogonType.Integrated
				: LogonType.Windows;
		}


		public Boolean AllowType(LogonType value)
		{
			// In new-password mode only the type already chosen is allowed, which keeps the Type
			// setter from changing it.
			if (this.newPasswordMode)
				return value == this.type;

			if (value == LogonType.Regular)
				return this.options == LoginOptions.Regular || this.options == LoginOptions.AtChoice;

			if (value == LogonType.Integrated)
				return this.options == LoginOptions.Integrated || this.options == LoginOptions.Windows || this.options == LoginOptions.AtChoice;

			return value == LogonType.Windows
				&& (this.options == LoginOptions.Windows || this.options == LoginOptions.AtChoice);
		}


		public Boolean AllowUserInfo
		{
			get { return this.Type != LogonType.Integrated; }
		}


		public LogonType Type
		{
			get { return this.type; }
			set
			{
				if (this.type != value)
				{
					if (this.newPasswordMode)
						throw new InvalidOperationException();

					if (!this.AllowType(value))
						throw new ArgumentOutOfRangeException(nameof(value));

					this.type = value;
				}
			}
		}


		public String UserName
		{
			// For Integrated logon the name comes from the current Windows identity, not from the
			// stored field.
			get { return (this.AllowUserInfo) ? this.userName : WindowsIdentity.GetCurrent().Name; }
			set
			{
				if (!this.AllowUserInfo)
					throw new NotSupportedException();

				// Null becomes empty, so setting null while the stored name is empty changes
				// nothing and does not throw in new-password mode.
				value = value ?? String.Empty;

				if (this.userName != value)
				{
					if (this.newPasswordMode)
						throw new InvalidOperationException();

					this.userName = value;
				}
			}
		}


		public String Password
		{
			get { return (this.AllowUserInfo) ? this.password : String.Empty; }
			set
			{
				if (!this.AllowUserInfo)
					throw new NotSupportedException();

				// Unlike the user name, the password has no new-password-mode check, so it can
				// still be set after SetNewPasswordMode.
				this.password = value ?? String.Empty;
			}
		}


		public PPPasswordValidationResult PPLogonResult
		{
			// Reports Success until SetNewPasswordMode has stored a result.
			get { return this.ppLogonResult?.Result ?? PPPasswordValidationResult.Success; }
		}


		public String GetPasswordBrokenRulesText()
		{
			return User.GetPasswordBrokenRulesText(this.GetPasswordBrokenRules());
		}


		internal IEnumerable<PasswordPolicyRule> GetPasswordBrokenRules()
		{
			// Reads ppLogonResult.RequiredCounts, so SetNewPasswordMode must have been called
			// first.
			return PPPasswordPolicy.GetBrokenRules(this.password, this.ppLogonResult.RequiredCounts);
		}


		internal Boolean NewPasswordMode
		{
			get { return this.newPasswordMode; }
		}


		internal void SetNewPasswordMode(PPLogonResult ppLogonResult)
		{
			this.newPasswordMode = true;
			this.ppLogonResult = ppLogonResult;
		}
	}
}
