-- Stored procedures of the Estimator database on MariaDB (10.11), installed with the schema
-- (MySqlDatabase.EnsureDatabaseCreated); the mariadb client runs this file as it is.
--
-- Copies of a proposal or template, or of part of a breakdown structure, run in the database:
-- every copied row gets a new id, and every id column of the copies that names a copied row is
-- pointed at that row's copy. CopyIdMap holds the old and new ids of one copy per connection.
-- A copied proposal or template takes its workflow along (steps, admins, step users, and the
-- step assignments and overrides of its elements and tasks). Every element and task a copy
-- writes gets a new activity feed (a copied proposal its own too), followed by the user the copy
-- names, which the domain records the copy in. Access tags and locks are not copied: the domain
-- adds them for the new items.

CREATE TABLE IF NOT EXISTS CopyIdMap (
    CopyId BIGINT UNSIGNED NOT NULL,
    OldId CHAR(36) CHARACTER SET ascii COLLATE ascii_general_ci NOT NULL,
    NewId CHAR(36) CHARACTER SET ascii COLLATE ascii_general_ci NOT NULL,
    PRIMARY KEY (CopyId, OldId)
);

DELIMITER //

-- Maps the rows of a table whose owner column names a mapped row.
CREATE OR REPLACE PROCEDURE CopyCollect(IN pTable VARCHAR(64), IN pOwner VARCHAR(64))
BEGIN
    DECLARE vSql TEXT;

    SET vSql = CONCAT('INSERT IGNORE INTO CopyIdMap (CopyId, OldId, NewId) SELECT CONNECTION_ID(), s.`Id`, UUID() FROM `',
        pTable, '` s WHERE s.`', pOwner, '` IN (SELECT m.OldId FROM CopyIdMap m WHERE m.CopyId = CONNECTION_ID())');
    PREPARE stmt FROM vSql;
    EXECUTE stmt;
    DEALLOCATE PREPARE stmt;
END //

-- Copies the mapped rows of a table (by its Id, or by its owner column for a table keyed by the
-- ids it joins), with every mapped id replaced by its copy.
CREATE OR REPLACE PROCEDURE CopyRows(IN pTable VARCHAR(64), IN pOwner VARCHAR(64))
BEGIN
    DECLARE vColumns TEXT;
    DECLARE vValues TEXT;
    DECLARE vKey VARCHAR(64);
    DECLARE vSql TEXT;

    SELECT GROUP_CONCAT(CONCAT('`', c.COLUMN_NAME, '`') ORDER BY c.ORDINAL_POSITION),
           GROUP_CONCAT(IF(c.DATA_TYPE = 'char' AND c.CHARACTER_MAXIMUM_LENGTH = 36,
               CONCAT('COALESCE((SELECT m.NewId FROM CopyIdMap m WHERE m.CopyId = CONNECTION_ID() AND m.OldId = s.`',
                   c.COLUMN_NAME, '`), s.`', c.COLUMN_NAME, '`)'),
               CONCAT('s.`', c.COLUMN_NAME, '`')) ORDER BY c.ORDINAL_POSITION),
           MAX(IF(c.COLUMN_NAME = 'Id', 'Id', NULL))
      INTO vColumns, vValues, vKey
      FROM information_schema.COLUMNS c
     WHERE c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = pTable AND c.EXTRA NOT LIKE '%GENERATED%';

    SET vSql = CONCAT('INSERT INTO `', pTable, '` (', vColumns, ') SELECT ', vValues, ' FROM `', pTable,
        '` s WHERE s.`', IFNULL(vKey, pOwner), '` IN (SELECT m.OldId FROM CopyIdMap m WHERE m.CopyId = CONNECTION_ID())');
    PREPARE stmt FROM vSql;
    EXECUTE stmt;
    DEALLOCATE PREPARE stmt;
END //

-- Maps what a copy takes along: the mapped proposal's own data (pProposal: infos, libraries,
-- rate tables, custom fields, breakdown structure, workflow), then under the mapped elements their
-- tasks, resource aliases and trips, and under the mapped tasks their estimates, each when asked.
CREATE OR REPLACE PROCEDURE CopyCollectContent(IN pProposal BOOLEAN, IN pTasks BOOLEAN, IN pResources BOOLEAN,
    IN pTrips BOOLEAN, IN pEstimates BOOLEAN)
BEGIN
    IF pProposal THEN
        CALL CopyCollect('ProposalGeneralInfo', 'ProposalId');
        CALL CopyCollect('ProposalIntegrationInfo', 'ProposalId');
        CALL CopyCollect('ProposalNotes', 'ProposalId');
        CALL CopyCollect('ProposalText', 'ProposalId');
        CALL CopyCollect('ProposalTravelInfo', 'ProposalId');
        -- A proposal made from a template gets new libraries of its own (the domain creates
        -- them when the proposal is created), so @SkipLibraries leaves the template's out.
        IF NOT IFNULL(@SkipLibraries, FALSE) THEN
            CALL CopyCollect('AccountingCalendarLibrary', 'ProposalId');
            CALL CopyCollect('AccountingCalendar', 'AccountingCalendarLibraryId');
            CALL CopyCollect('CurveLibrary', 'ProposalId');
            CALL CopyCollect('Curve', 'CurveLibraryId');
            CALL CopyCollect('DestinationLibrary', 'ProposalId');
            CALL CopyCollect('Destination', 'DestinationLibraryId');
            CALL CopyCollect('IndirectPoolLibrary', 'ProposalId');
            CALL CopyCollect('IndirectPool', 'IndirectPoolLibraryId');
            CALL CopyCollect('RateBandLibrary', 'ProposalId');
            CALL CopyCollect('RateBand', 'RateBandLibraryId');
            CALL CopyCollect('ResourceFieldLibrary', 'ProposalId');
            CALL CopyCollect('ResourceField', 'ResourceFieldLibraryId');
            CALL CopyCollect('ResourceFieldValue', 'ResourceFieldId');
            CALL CopyCollect('ResourceLibrary', 'ProposalId');
            CALL CopyCollect('Resource', 'ResourceLibraryId');
            CALL CopyCollect('TravelExpenseDefinitionLibrary', 'ProposalId');
            CALL CopyCollect('TravelExpenseDefinition', 'TravelExpenseDefinitionLibraryId');
        END IF;
        CALL CopyCollect('LocalResourceCustomField', 'ProposalId');
        CALL CopyCollect('LocalResourceCustomFieldValue', 'LocalResourceCustomFieldId');
        CALL CopyCollect('TaskCustomFieldDefinition', 'ProposalId');
        CALL CopyCollect('TaskCustomFieldDefinitionListValue', 'TaskCustomFieldDefinitionId');
        CALL CopyCollect('IndirectRateTable', 'ProposalId');
        CALL CopyCollect('RateBandTable', 'ProposalId');
        CALL CopyCollect('DirectRateTable', 'ProposalId');
        CALL CopyCollect('TravelRateTable', 'ProposalId');
        CALL CopyCollect('ProposalBreakdownStructure', 'ProposalId');
        CALL CopyCollect('Workflow', 'ProposalId');
        CALL CopyCollect('WorkflowStep', 'WorkflowId');
        CALL CopyCollect('WorkflowStepPBSAssignment', 'CurrentStepId');
        CALL CopyCollect('WorkflowStepTaskAssignment', 'CurrentStepId');
        CALL CopyCollect('WorkflowStepPBSOverride', 'StepId');
        CALL CopyCollect('WorkflowStepTaskOverride', 'StepId');
    END IF;

    CALL CopyCollect('PBSContent', 'PBSId');
    CALL CopyCollect('PBSAttachmentContent', 'ProposalBreakdownStructureId');

    IF pTasks THEN
        CALL CopyCollect('Task', 'ProposalBreakdownStructureId');
        CALL CopyCollect('TaskContent', 'TaskId');
        CALL CopyCollect('TaskAttachmentContent', 'TaskId');
    END IF;

    IF pResources THEN
        CALL CopyCollect('ResourceAlias', 'ProposalBreakdownStructureId');
    END IF;

    IF pTrips THEN
        CALL CopyCollect('Travel', 'ProposalBreakdownStructureId');
    END IF;

    IF pEstimates THEN
        CALL CopyCollect('ResourceEstimate', 'TaskId');
        CALL CopyCollect('TravelEstimate', 'TaskId');
    END IF;
END //

-- Copies every mapped row, the rows keyed by the ids of mapped rows with them. Foreign keys are
-- checked once the copies are all in (an element may come before its parent).
CREATE OR REPLACE PROCEDURE CopyMappedContent()
BEGIN
    SET FOREIGN_KEY_CHECKS = 0;

    CALL CopyRows('ProposalGeneralInfo', NULL);
    CALL CopyRows('ProposalIntegrationInfo', NULL);
    CALL CopyRows('ProposalNotes', NULL);
    CALL CopyRows('ProposalText', NULL);
    CALL CopyRows('ProposalTravelInfo', NULL);
    CALL CopyRows('AccountingCalendarLibrary', NULL);
    CALL CopyRows('AccountingCalendar', NULL);
    CALL CopyRows('CurveLibrary', NULL);
    CALL CopyRows('Curve', NULL);
    CALL CopyRows('DestinationLibrary', NULL);
    CALL CopyRows('Destination', NULL);
    CALL CopyRows('IndirectPoolLibrary', NULL);
    CALL CopyRows('IndirectPool', NULL);
    CALL CopyRows('RateBandLibrary', NULL);
    CALL CopyRows('RateBand', NULL);
    CALL CopyRows('ResourceFieldLibrary', NULL);
    CALL CopyRows('ResourceField', NULL);
    CALL CopyRows('ResourceFieldValue', NULL);
    CALL CopyRows('ResourceLibrary', NULL);
    CALL CopyRows('Resource', NULL);
    CALL CopyRows('TravelExpenseDefinitionLibrary', NULL);
    CALL CopyRows('TravelExpenseDefinition', NULL);
    CALL CopyRows('LocalResourceCustomField', NULL);
    CALL CopyRows('LocalResourceCustomFieldValue', NULL);
    CALL CopyRows('TaskCustomFieldDefinition', NULL);
    CALL CopyRows('TaskCustomFieldDefinitionListValue', NULL);
    CALL CopyRows('IndirectRateTable', NULL);
    CALL CopyRows('IndirectRateTableElement', 'IndirectRateTableId');
    CALL CopyRows('IndirectRate', 'IndirectRateTableId');
    CALL CopyRows('RateBandTable', NULL);
    CALL CopyRows('RateBandTableElement', 'RateBandTableId');
    CALL CopyRows('DirectRateTable', NULL);
    CALL CopyRows('DirectRateTableElement', 'DirectRateTableId');
    CALL CopyRows('DefaultResourceFieldInfo', 'DirectRateTableId');
    CALL CopyRows('TravelRateTable', NULL);
    CALL CopyRows('TravelRateTableElement', 'TravelRateTableId');
    CALL CopyRows('TravelRateTableElementExpense', 'TravelRateTableId');
    CALL CopyRows('DefaultTravelResourceFieldInfo', 'TravelRateTableId');
    CALL CopyRows('DefaultTravelExpenseResourceFieldInfo', 'TravelRateTableId');
    CALL CopyRows('ProposalBreakdownStructure', NULL);
    CALL CopyRows('PBSContent', NULL);
    CALL CopyRows('PBSAttachmentContent', NULL);
    CALL CopyRows('Task', NULL);
    CALL CopyRows('TaskContent', NULL);
    CALL CopyRows('TaskAttachmentContent', NULL);
    CALL CopyRows('TaskCustomFieldValue', 'TaskId');
    CALL CopyRows('ResourceAlias', NULL);
    CALL CopyRows('AliasResourceFieldInfo', 'ResourceAliasId');
    CALL CopyRows('AliasLocalResourceFieldInfo', 'ResourceAliasId');
    CALL CopyRows('Travel', NULL);
    CALL CopyRows('TravelResourceFieldInfo', 'TravelId');
    CALL CopyRows('TravelLocalResourceFieldInfo', 'TravelId');
    CALL CopyRows('TravelExpense', 'TravelId');
    CALL CopyRows('TravelExpenseResourceFieldInfo', 'TravelId');
    CALL CopyRows('TravelExpenseLocalResourceFieldInfo', 'TravelId');
    CALL CopyRows('ResourceEstimate', NULL);
    CALL CopyRows('ResourceEstimateDiscreteValue', 'ResourceEstimateId');
    CALL CopyRows('TravelEstimate', NULL);
    CALL CopyRows('TravelEstimateDiscreteValue', 'TravelEstimateId');
    CALL CopyRows('TravelEstimateExpense', 'TravelEstimateId');
    CALL CopyRows('Workflow', NULL);
    CALL CopyRows('WorkflowAdmin', 'WorkflowId');
    CALL CopyRows('WorkflowStep', NULL);
    CALL CopyRows('WorkflowStepAssociatedUser', 'StepId');
    CALL CopyRows('WorkflowStepPBSAssignment', NULL);
    CALL CopyRows('WorkflowStepTaskAssignment', NULL);
    CALL CopyRows('WorkflowStepPBSOverride', NULL);
    CALL CopyRows('WorkflowPBSAssociatedUserOverride', 'StepOverrideId');
    CALL CopyRows('WorkflowStepTaskOverride', NULL);
    CALL CopyRows('WorkflowTaskAssociatedUserOverride', 'StepOverrideId');

    SET FOREIGN_KEY_CHECKS = 1;
END //

-- The proposal row of a copy: the source's settings under the new id, name and version, not
-- locked; the description is the source's when none is given.
CREATE OR REPLACE PROCEDURE CopyProposalRow(IN pSource CHAR(36), IN pTarget CHAR(36), IN pName VARCHAR(255),
    IN pVersion VARCHAR(255), IN pDescription VARCHAR(255), IN pIsTemplate BOOLEAN)
BEGIN
    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();

    INSERT INTO Proposal (Id, Name, Description, Version, Duration, StartDate, EndDate, DueDate, IsLocked,
        Timescale, FiscalStartMonth, FiscalYearDefinition, DateType, IsTemplate)
    SELECT pTarget, pName, IFNULL(pDescription, p.Description), pVersion, p.Duration, p.StartDate, p.EndDate,
           p.DueDate, 0, p.Timescale, p.FiscalStartMonth, p.FiscalYearDefinition, p.DateType, pIsTemplate
      FROM Proposal p
     WHERE p.Id = pSource;

    INSERT INTO CopyIdMap (CopyId, OldId, NewId) VALUES (CONNECTION_ID(), pSource, pTarget);

    CALL CopyCollectContent(TRUE, TRUE, TRUE, TRUE, TRUE);
    CALL CopyMappedContent();
END //

-- Gives the mapped elements and tasks (and with pProposal the mapped proposal) copies of their
-- activity feeds, each followed by the given user only (none: no follower).
CREATE OR REPLACE PROCEDURE CopyFeeds(IN pUser CHAR(36), IN pProposal BOOLEAN)
BEGIN
    IF pProposal THEN
        CALL CopyCollect('ProposalActivity', 'ProposalId');
    END IF;
    CALL CopyCollect('PBSActivity', 'PBSId');
    CALL CopyCollect('TaskActivity', 'TaskId');
    CALL CopyRows('ProposalActivity', NULL);
    CALL CopyRows('PBSActivity', NULL);
    CALL CopyRows('TaskActivity', NULL);
    IF pUser IS NOT NULL THEN
        INSERT INTO ProposalFollower (ProposalActivityId, FollowerId)
        SELECT m.NewId, pUser FROM CopyIdMap m JOIN ProposalActivity a ON a.Id = m.NewId WHERE m.CopyId = CONNECTION_ID();
        INSERT INTO PBSFollower (PBSActivityId, FollowerId)
        SELECT m.NewId, pUser FROM CopyIdMap m JOIN PBSActivity a ON a.Id = m.NewId WHERE m.CopyId = CONNECTION_ID();
        INSERT INTO TaskFollower (TaskActivityId, FollowerId)
        SELECT m.NewId, pUser FROM CopyIdMap m JOIN TaskActivity a ON a.Id = m.NewId WHERE m.CopyId = CONNECTION_ID();
    END IF;
END //

-- Copies a template into a new template. One row: source id, new id, new name.
CREATE OR REPLACE PROCEDURE CopyProposalTemplate(IN SourceId CHAR(36), IN TemplateId CHAR(36), IN Name VARCHAR(255),
    IN Description VARCHAR(255), IN UserId CHAR(36))
BEGIN
    DECLARE vSource CHAR(36) DEFAULT SourceId;
    DECLARE vTarget CHAR(36) DEFAULT TemplateId;
    DECLARE vName VARCHAR(255) DEFAULT Name;
    DECLARE vDescription VARCHAR(255) DEFAULT Description;
    DECLARE vUser CHAR(36) DEFAULT UserId;

    CALL CopyProposalRow(vSource, vTarget, vName, NULL, vDescription, TRUE);
    CALL CopyFeeds(vUser, FALSE);

    SELECT p.Id AS SourceTemplateId, n.Id AS NewTemplateId, n.Name AS NewTemplateName
      FROM Proposal p JOIN Proposal n ON n.Id = vTarget
     WHERE p.Id = vSource;

    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();
END //

-- Makes a new template from a proposal. One row: proposal id, new template id, new name.
CREATE OR REPLACE PROCEDURE CreateTemplateFromProposal(IN ProposalId CHAR(36), IN TemplateId CHAR(36), IN Name VARCHAR(255))
BEGIN
    DECLARE vSource CHAR(36) DEFAULT ProposalId;
    DECLARE vTarget CHAR(36) DEFAULT TemplateId;
    DECLARE vName VARCHAR(255) DEFAULT Name;

    CALL CopyProposalRow(vSource, vTarget, vName, NULL, NULL, TRUE);
    CALL CopyFeeds(NULL, FALSE);

    SELECT p.Id AS TemplateId, n.Id AS NewId, n.Name AS NewName
      FROM Proposal p JOIN Proposal n ON n.Id = vTarget
     WHERE p.Id = vSource;

    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();
END //

-- The copied items of a copy, one row each: old id, name and parent, new id, name and parent, kind
-- (1 proposal, 3 breakdown structure element, 5 task; 2, 4 and 6 their activity feeds, with the
-- item as parent).
CREATE OR REPLACE PROCEDURE CopyResults(IN pProposal BOOLEAN)
BEGIN
    SELECT p.Id AS OldId, p.Name AS OldName, NULL AS OldParentId, n.Id AS NewId, n.Name AS NewName,
           NULL AS NewParentId, 1 AS ResultType
      FROM CopyIdMap m JOIN Proposal p ON p.Id = m.OldId JOIN Proposal n ON n.Id = m.NewId
     WHERE m.CopyId = CONNECTION_ID() AND pProposal
    UNION ALL
    SELECT p.Id, p.Name, p.ParentId, n.Id, n.Name, n.ParentId, 3
      FROM CopyIdMap m JOIN ProposalBreakdownStructure p ON p.Id = m.OldId JOIN ProposalBreakdownStructure n ON n.Id = m.NewId
     WHERE m.CopyId = CONNECTION_ID()
    UNION ALL
    SELECT p.Id, p.Name, p.ProposalBreakdownStructureId, n.Id, n.Name, n.ProposalBreakdownStructureId, 5
      FROM CopyIdMap m JOIN Task p ON p.Id = m.OldId JOIN Task n ON n.Id = m.NewId
     WHERE m.CopyId = CONNECTION_ID()
    UNION ALL
    SELECT p.Id, NULL, p.ProposalId, n.Id, NULL, n.ProposalId, 2
      FROM CopyIdMap m JOIN ProposalActivity p ON p.Id = m.OldId JOIN ProposalActivity n ON n.Id = m.NewId
     WHERE m.CopyId = CONNECTION_ID()
    UNION ALL
    SELECT p.Id, NULL, p.PBSId, n.Id, NULL, n.PBSId, 4
      FROM CopyIdMap m JOIN PBSActivity p ON p.Id = m.OldId JOIN PBSActivity n ON n.Id = m.NewId
     WHERE m.CopyId = CONNECTION_ID()
    UNION ALL
    SELECT p.Id, NULL, p.TaskId, n.Id, NULL, n.TaskId, 6
      FROM CopyIdMap m JOIN TaskActivity p ON p.Id = m.OldId JOIN TaskActivity n ON n.Id = m.NewId
     WHERE m.CopyId = CONNECTION_ID();
END //

-- Copies a proposal into a new proposal, with new activity feeds for the copied proposal,
-- elements and tasks, each followed by the copying user only.
CREATE OR REPLACE PROCEDURE CopyProposal(IN SourceId CHAR(36), IN ProposalId CHAR(36), IN Name VARCHAR(255),
    IN Version VARCHAR(255), IN Description VARCHAR(255), IN UserId CHAR(36))
BEGIN
    DECLARE vSource CHAR(36) DEFAULT SourceId;
    DECLARE vTarget CHAR(36) DEFAULT ProposalId;
    DECLARE vName VARCHAR(255) DEFAULT Name;
    DECLARE vVersion VARCHAR(255) DEFAULT Version;
    DECLARE vDescription VARCHAR(255) DEFAULT Description;
    DECLARE vUser CHAR(36) DEFAULT UserId;

    CALL CopyProposalRow(vSource, vTarget, vName, vVersion, vDescription, FALSE);
    CALL CopyFeeds(vUser, TRUE);

    CALL CopyResults(TRUE);

    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();
END //

-- Creates a proposal from a template, with the given due date, calendar settings, and period
-- (start, end and date type) or duration; the domain opens the proposal's own activity feed.
-- One row: template id, new id, new name.
CREATE OR REPLACE PROCEDURE CreateProposalFromTemplate(IN TemplateId CHAR(36), IN ProposalId CHAR(36), IN Name VARCHAR(255),
    IN Version VARCHAR(255), IN Description VARCHAR(255), IN DueDate DATETIME(6), IN Timescale TINYINT UNSIGNED,
    IN FiscalStartMonth TINYINT UNSIGNED, IN FiscalYearDefinition TINYINT UNSIGNED, IN StartDate DATETIME(6),
    IN EndDate DATETIME(6), IN DateType TINYINT UNSIGNED, IN Duration INT, IN UserId CHAR(36))
BEGIN
    DECLARE vSource CHAR(36) DEFAULT TemplateId;
    DECLARE vTarget CHAR(36) DEFAULT ProposalId;
    DECLARE vName VARCHAR(255) DEFAULT Name;
    DECLARE vVersion VARCHAR(255) DEFAULT Version;
    DECLARE vDescription VARCHAR(255) DEFAULT Description;
    DECLARE vDueDate DATETIME(6) DEFAULT DueDate;
    DECLARE vTimescale TINYINT UNSIGNED DEFAULT Timescale;
    DECLARE vFiscalStartMonth TINYINT UNSIGNED DEFAULT FiscalStartMonth;
    DECLARE vFiscalYearDefinition TINYINT UNSIGNED DEFAULT FiscalYearDefinition;
    DECLARE vStartDate DATETIME(6) DEFAULT StartDate;
    DECLARE vEndDate DATETIME(6) DEFAULT EndDate;
    DECLARE vDateType TINYINT UNSIGNED DEFAULT DateType;
    DECLARE vDuration INT DEFAULT Duration;
    DECLARE vUser CHAR(36) DEFAULT UserId;

    SET @SkipLibraries = TRUE;
    CALL CopyProposalRow(vSource, vTarget, vName, vVersion, vDescription, FALSE);
    SET @SkipLibraries = NULL;
    CALL CopyFeeds(vUser, FALSE);

    UPDATE Proposal p
       SET p.DueDate = vDueDate, p.Timescale = vTimescale, p.FiscalStartMonth = vFiscalStartMonth,
           p.FiscalYearDefinition = vFiscalYearDefinition, p.StartDate = vStartDate, p.EndDate = vEndDate,
           p.DateType = IFNULL(vDateType, p.DateType), p.Duration = vDuration
     WHERE p.Id = vTarget;

    SELECT p.Id AS TemplateId, n.Id AS NewId, n.Name AS NewName
      FROM Proposal p JOIN Proposal n ON n.Id = vTarget
     WHERE p.Id = vSource;

    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();
END //

-- Copies a breakdown structure element under the given parent (none: a root element) with the
-- new name and description, and what the flags ask for: its sub-elements, the tasks, resource
-- aliases and trips of the copied elements, and the estimates of the copied tasks.
CREATE OR REPLACE PROCEDURE CopyProposalBreakdownStructure(IN SourceId CHAR(36), IN NewId CHAR(36), IN ParentId CHAR(36),
    IN Name VARCHAR(255), IN Description VARCHAR(255), IN CopyChildren BOOLEAN, IN CopyTasks BOOLEAN,
    IN CopyResources BOOLEAN, IN CopyTrips BOOLEAN, IN CopyEstimates BOOLEAN, IN UserId CHAR(36))
BEGIN
    DECLARE vSource CHAR(36) DEFAULT SourceId;
    DECLARE vTarget CHAR(36) DEFAULT NewId;
    DECLARE vParent CHAR(36) DEFAULT ParentId;
    DECLARE vName VARCHAR(255) DEFAULT Name;
    DECLARE vDescription VARCHAR(255) DEFAULT Description;
    DECLARE vChildren BOOLEAN DEFAULT CopyChildren;
    DECLARE vUser CHAR(36) DEFAULT UserId;

    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();
    INSERT INTO CopyIdMap (CopyId, OldId, NewId) VALUES (CONNECTION_ID(), vSource, vTarget);

    IF vChildren THEN
        INSERT INTO CopyIdMap (CopyId, OldId, NewId)
        WITH RECURSIVE Descendants (Id) AS (
            SELECT e.Id FROM ProposalBreakdownStructure e WHERE e.ParentId = vSource
            UNION ALL
            SELECT e.Id FROM ProposalBreakdownStructure e JOIN Descendants d ON e.ParentId = d.Id
        )
        SELECT CONNECTION_ID(), d.Id, UUID() FROM Descendants d;
    END IF;

    CALL CopyCollectContent(FALSE, CopyTasks, CopyResources, CopyTrips, CopyEstimates);
    CALL CopyMappedContent();
    CALL CopyFeeds(vUser, FALSE);

    UPDATE ProposalBreakdownStructure e
       SET e.Name = vName, e.Description = IFNULL(vDescription, e.Description), e.ParentId = vParent
     WHERE e.Id = vTarget;

    CALL CopyResults(FALSE);

    DELETE FROM CopyIdMap WHERE CopyId = CONNECTION_ID();
END //

DELIMITER ;
