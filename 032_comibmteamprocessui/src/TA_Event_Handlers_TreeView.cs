using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common.client;
using com.ibm.team.process.client;
using com.ibm.team.process.service;
using com.ibm.team.repository.service.compacts;
using com.ibm.team.repository.common.@internal;
using com.ibm.team.process.common;
using com.ibm.team.repository.client.login;
using com.ibm.team.process.ui.common;


using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.process.@internal.common;
using com.ibm.team.workitem.common.@internal;
using com.ibm.team.foundation.ui.themes;
using com.ibm.team.repository.client.service;
using com.ibm.team.repository.common.service;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;


using System.Windows.Threading;

using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;

using com.ibm.team.repository.common.util;

using com.ibm.team.repository.client.json;
using com.ibm.team.repository.common.json;
using com.ibm.team.process.ui.web;
using com.ibm.team.process.ui.usercontrols.tabs.@internal;

namespace com.ibm.team.process.ui
{
}
