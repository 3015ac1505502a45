using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.process.client;
using com.ibm.team.process.common;


using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.process.@internal.common;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;


using System.Windows.Threading;

using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;

using com.ibm.team.repository.common.util;

using com.ibm.team.process.ui.web;

namespace com.ibm.team.process.ui
{
}
