/*
 * Wraps a ContributorLicenseTypeDTO for display in a list or combo box. The constructor builds
 * Name once from the DTO's ProductName and Name, joined by a hyphen. Name and Handle can only be
 * set from inside the class.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository;
using com.ibm.team.repository.common;

using System.Windows;
using System.Windows.Controls;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.service;
using com.ibm.team.process.client;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;

using Microsoft.Win32;
namespace com.ibm.team.process.ui.itemssources
{
    /// <summary>
    /// represent a license being displayed in a List/Combo Box
    /// </summary>
    public class ListBox_CALDetailItem
    {
        private String name;
        private Uri icon;

        private ContributorLicenseTypeDTO handle;

        public ListBox_CALDetailItem(ContributorLicenseTypeDTO handle)
        {
            // Example: ProductName "X" and Name "Y" give "X-Y". A null part is treated as empty by
            // string concatenation, but a null handle throws NullReferenceException here.
            this.Name = handle.ProductName+"-"+ handle.Name;
            this.Handle = handle;

        }

        public String Name
        {
            get { return this.name; }
            private set { this.name = value; }
        }

        public ContributorLicenseTypeDTO Handle
        {
            get { return this.handle; }
            private set { this.handle = value; }
        }

    }
}
