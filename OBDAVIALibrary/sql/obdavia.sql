-- OBDAVIA scheduling database for MariaDB (10.3 or later), reached by 011's data classes through
-- the SQL Server stand-in (stubs/SqlServer), which calls each stored procedure by name.
--
-- Load into an empty database:   mysql OBDAVIA < obdavia.sql   (stubs/SqlServer/start.sh does it)
--
-- Conventions the stand-in relies on:
--  * One procedure for each name the code calls. Its parameters are the ones the code sends, named
--    p_<name> (the stand-in binds the caller's @name to p_name, case-insensitively); the caller's
--    OUTPUT parameters are OUT (or INOUT where the procedure reads the value passed in). A
--    parameter the caller leaves out arrives as NULL.
--  * Result set column names are the ones the code reads.
--  * lastModified columns are SQL Server style row versions: BINARY(8), set from one sequence for
--    the whole database by a trigger on every insert and update, so every change gets a new, larger
--    value. The stand-in sends BINARY(8) columns as SQL Server timestamps. Procedures that take a
--    lastModified refuse (SIGNAL '45000', an error at the caller) or change no row when the row has
--    changed since it was read.
--  * New values are always passed as parameters.

SET NAMES utf8mb4;

CREATE SEQUENCE rowversion_seq START WITH 2001 INCREMENT BY 1;

-- ------------------------------------------------------------------ users, roles and groups

CREATE TABLE roles (
    roleID      INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    roleName    VARCHAR(50) NOT NULL UNIQUE
);

CREATE TABLE users (
    userID      INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    username    VARCHAR(50) NOT NULL UNIQUE,
    password    VARCHAR(50) NOT NULL DEFAULT '',
    fullName    VARCHAR(50) NOT NULL DEFAULT '',
    email       VARCHAR(50) NOT NULL DEFAULT '',
    fileUnder   VARCHAR(50) NOT NULL DEFAULT '',
    roleID      INT NOT NULL,
    CONSTRAINT fk_users_roles FOREIGN KEY (roleID) REFERENCES roles (roleID)
);

CREATE TABLE userGroups (
    userGroupID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    groupName   VARCHAR(50) NOT NULL UNIQUE,
    changed     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3) ON UPDATE CURRENT_TIMESTAMP(3)
);

CREATE TABLE userGroupMemberships (
    userGroupMembershipID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    userGroupID INT NOT NULL,
    userID      INT NOT NULL,
    CONSTRAINT fk_ugm_group FOREIGN KEY (userGroupID) REFERENCES userGroups (userGroupID) ON DELETE CASCADE,
    CONSTRAINT fk_ugm_user FOREIGN KEY (userID) REFERENCES users (userID) ON DELETE CASCADE
);

-- ------------------------------------------------------------------ printer (modeler) groups

CREATE TABLE modelerGroups (
    modelerGroupID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    groupName   VARCHAR(50) NOT NULL UNIQUE,
    changed     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3) ON UPDATE CURRENT_TIMESTAMP(3)
);

CREATE TABLE modelerGroupMemberships (
    modelerGroupMembershipID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    modelerGroupID INT NOT NULL,
    modelerName VARCHAR(50) NOT NULL,
    CONSTRAINT fk_mgm_group FOREIGN KEY (modelerGroupID) REFERENCES modelerGroups (modelerGroupID) ON DELETE CASCADE
);

-- ------------------------------------------------------------------ job files and jobs

CREATE TABLE jobFiles (
    jobFileID   INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    filename    VARCHAR(256) NOT NULL,
    fileType    VARCHAR(10) NOT NULL DEFAULT '',
    uploaded    BOOLEAN NOT NULL DEFAULT FALSE,
    packString  LONGTEXT NULL,
    comment     VARCHAR(500) NULL,
    machineType VARCHAR(100) NULL,
    buildMode   VARCHAR(100) NULL,
    partMaterial VARCHAR(100) NULL,
    partTip     VARCHAR(100) NULL,
    supportMaterial VARCHAR(100) NULL,
    supportTip  VARCHAR(100) NULL,
    sliceHeight DOUBLE NOT NULL DEFAULT 0,
    timeEstimate DOUBLE NOT NULL DEFAULT 0,
    partVolume  DOUBLE NOT NULL DEFAULT 0,
    supportVolume DOUBLE NOT NULL DEFAULT 0,
    minX DOUBLE NOT NULL DEFAULT 0, minY DOUBLE NOT NULL DEFAULT 0, minZ DOUBLE NOT NULL DEFAULT 0,
    maxX DOUBLE NOT NULL DEFAULT 0, maxY DOUBLE NOT NULL DEFAULT 0, maxZ DOUBLE NOT NULL DEFAULT 0,
    numLayers   INT NOT NULL DEFAULT 0,
    created     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    lastModified BINARY(8) NOT NULL DEFAULT 0x0000000000000000
);

CREATE TABLE cmbFileInfo (
    cmbFileInfoID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    jobFileID   INT NOT NULL,
    cmbName     VARCHAR(256) NOT NULL DEFAULT '',
    cmbFullFilename VARCHAR(256) NOT NULL DEFAULT '',
    quantity    INT NOT NULL DEFAULT 1,
    packString  LONGTEXT NULL,
    comment     VARCHAR(500) NULL,
    timeEstimate DOUBLE NOT NULL DEFAULT 0,
    partVolume  DOUBLE NOT NULL DEFAULT 0,
    supportVolume DOUBLE NOT NULL DEFAULT 0,
    minX DOUBLE NOT NULL DEFAULT 0, minY DOUBLE NOT NULL DEFAULT 0, minZ DOUBLE NOT NULL DEFAULT 0,
    maxX DOUBLE NOT NULL DEFAULT 0, maxY DOUBLE NOT NULL DEFAULT 0, maxZ DOUBLE NOT NULL DEFAULT 0,
    numberOfLayers INT NOT NULL DEFAULT 0,
    lastModified BINARY(8) NOT NULL DEFAULT 0x0000000000000000,
    CONSTRAINT fk_cmb_jobfile FOREIGN KEY (jobFileID) REFERENCES jobFiles (jobFileID) ON DELETE CASCADE
);

-- buildState: 0 not built, 1 building, 2 built, 3 cancelled (Job.BuildStates);
-- downloadState: 0 not downloaded, 1 downloaded, 2 failed (Job.DownloadStates).
CREATE TABLE jobs (
    jobID       INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    userID      INT NULL,
    jobFileID   INT NULL,
    queueID     VARCHAR(200) NULL,
    jobOwner    VARCHAR(200) NULL,
    jobName     VARCHAR(200) NOT NULL DEFAULT '',
    modelerName VARCHAR(200) NOT NULL DEFAULT '',
    jobType     VARCHAR(20) NOT NULL DEFAULT '',
    startTime   DATETIME(3) NOT NULL,
    endTime     DATETIME(3) NOT NULL,
    note        LONGTEXT NULL,
    partMaterial VARCHAR(100) NULL,
    partTip     VARCHAR(100) NULL,
    partVolume  DOUBLE NOT NULL DEFAULT 0,
    supportMaterial VARCHAR(100) NULL,
    supportTip  VARCHAR(100) NULL,
    supportVolume DOUBLE NOT NULL DEFAULT 0,
    downloadState INT NOT NULL DEFAULT 0,
    buildState  INT NOT NULL DEFAULT 0,
    currentLayer INT NOT NULL DEFAULT 0,
    buildTimeInSeconds DOUBLE NOT NULL DEFAULT 0,
    syncedWithSyteline BOOLEAN NOT NULL DEFAULT FALSE,
    deleted     BOOLEAN NOT NULL DEFAULT FALSE,
    created     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    lastModified BINARY(8) NOT NULL DEFAULT 0x0000000000000000,
    INDEX ix_jobs_modeler (modelerName, startTime),
    INDEX ix_jobs_queue (queueID),
    CONSTRAINT fk_jobs_users FOREIGN KEY (userID) REFERENCES users (userID) ON DELETE SET NULL,
    CONSTRAINT fk_jobs_jobfiles FOREIGN KEY (jobFileID) REFERENCES jobFiles (jobFileID) ON DELETE SET NULL
);

-- ------------------------------------------------------------------ materials

CREATE TABLE materialTypes (
    materialTypeID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    materialTypeName VARCHAR(100) NOT NULL UNIQUE,
    changed     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3) ON UPDATE CURRENT_TIMESTAMP(3)
);

CREATE TABLE materialContainers (
    materialContainerID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    materialTypeID INT NOT NULL,
    serialNumber VARCHAR(100) NOT NULL DEFAULT '',
    manufacturedLot VARCHAR(100) NOT NULL DEFAULT '',
    manufacturedDate DATETIME(3) NOT NULL,
    remainingMaterial DOUBLE NOT NULL DEFAULT 0,
    materialTimestamp DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    changed     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3) ON UPDATE CURRENT_TIMESTAMP(3),
    CONSTRAINT fk_mc_type FOREIGN KEY (materialTypeID) REFERENCES materialTypes (materialTypeID)
);

CREATE TABLE jobMaterialUse (
    jobMaterialUseID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    jobID       INT NOT NULL,
    materialContainerID INT NOT NULL,
    CONSTRAINT fk_jmu_job FOREIGN KEY (jobID) REFERENCES jobs (jobID) ON DELETE CASCADE,
    CONSTRAINT fk_jmu_container FOREIGN KEY (materialContainerID) REFERENCES materialContainers (materialContainerID) ON DELETE CASCADE
);

-- ------------------------------------------------------------------ printer status and history

CREATE TABLE modelerStatus (
    modelerName VARCHAR(200) NOT NULL PRIMARY KEY,
    statusXML   LONGTEXT NULL,
    needsUpdate BOOLEAN NOT NULL DEFAULT FALSE,
    lastModified BINARY(8) NOT NULL DEFAULT 0x0000000000000000
);

CREATE TABLE modelerHistory (
    modelerHistoryID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    modelerName VARCHAR(200) NOT NULL,
    jobID       INT NULL,
    queueID     VARCHAR(200) NULL,
    status      VARCHAR(50) NOT NULL DEFAULT '',
    statusXML   LONGTEXT NULL,
    startTime   DATETIME(3) NOT NULL,
    endTime     DATETIME(3) NOT NULL,
    changed     DATETIME(3) NOT NULL,
    lastModified BINARY(8) NOT NULL DEFAULT 0x0000000000000000,
    INDEX ix_history_modeler (modelerName, startTime)
);

CREATE TABLE fullStatusLog (
    fullStatusLogID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    logged      DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    modelerName VARCHAR(64) NOT NULL,
    statusSource VARCHAR(32) NULL,
    modelerState VARCHAR(50) NULL,
    currentModeler VARCHAR(64) NULL,
    partName    VARCHAR(256) NULL,
    startTimeRaw DATETIME(3) NULL,
    jobElapsedTime VARCHAR(50) NULL,
    timeRemaining VARCHAR(50) NULL,
    jobProgress VARCHAR(50) NULL,
    layer       VARCHAR(50) NULL,
    modelMaterialName VARCHAR(50) NULL,
    supportMaterialName VARCHAR(50) NULL,
    queueIndexAdjust INT NULL,
    genModelerStatus VARCHAR(50) NULL,
    genModCount INT NULL,
    genModelerType VARCHAR(50) NULL,
    genPartTip  VARCHAR(50) NULL,
    genSupportTip VARCHAR(50) NULL,
    genServerTime DATETIME(3) NULL,
    cjJobName VARCHAR(256) NULL, cjJobID VARCHAR(50) NULL, cjOwner VARCHAR(50) NULL, cjSubmitTime DATETIME(3) NULL,
    cjBuildTime VARCHAR(50) NULL, cjEstBuildTime VARCHAR(50) NULL, cjStartTime DATETIME(3) NULL, cjEndTime DATETIME(3) NULL,
    cjCompletionStatus VARCHAR(64) NULL, cjCurrentLayer INT NULL, cjTotalLayers INT NULL,
    pjJobName VARCHAR(256) NULL, pjJobID VARCHAR(50) NULL, pjOwner VARCHAR(50) NULL, pjSubmitTime DATETIME(3) NULL,
    pjBuildTime VARCHAR(50) NULL, pjEstBuildTime VARCHAR(50) NULL, pjStartTime DATETIME(3) NULL, pjEndTime DATETIME(3) NULL,
    pjCompletionStatus VARCHAR(64) NULL, pjCurrentLayer INT NULL, pjTotalLayers INT NULL,
    queueJobs   VARCHAR(1024) NULL,
    fullStatusXML LONGTEXT NULL
);

-- ------------------------------------------------------------------ admin settings and filters

-- One row (adminID 1): the service's settings and the status notifier's settings.
CREATE TABLE admin (
    adminID     INT NOT NULL PRIMARY KEY,
    autoDownload BOOLEAN NOT NULL DEFAULT FALSE,
    autoShiftSchedule BOOLEAN NOT NULL DEFAULT TRUE,
    applyWorkingHours BOOLEAN NOT NULL DEFAULT FALSE,
    workingHours LONGTEXT NULL,
    fileStore   VARCHAR(256) NOT NULL DEFAULT '',
    minutesBeforeDownload INT NOT NULL DEFAULT 15,
    statusNotifySettings LONGTEXT NULL,
    lastModified BINARY(8) NOT NULL DEFAULT 0x0000000000000000
);

CREATE TABLE filterStrings (
    filterID    INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    userID      INT NOT NULL,
    filterName  VARCHAR(64) NOT NULL,
    filterString VARCHAR(1024) NOT NULL DEFAULT '',
    changed     DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3) ON UPDATE CURRENT_TIMESTAMP(3)
);

-- ------------------------------------------------------------------ row versions

DELIMITER //
CREATE TRIGGER jobs_rv_ins BEFORE INSERT ON jobs FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER jobs_rv_upd BEFORE UPDATE ON jobs FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER jobFiles_rv_ins BEFORE INSERT ON jobFiles FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER jobFiles_rv_upd BEFORE UPDATE ON jobFiles FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER cmbFileInfo_rv_ins BEFORE INSERT ON cmbFileInfo FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER cmbFileInfo_rv_upd BEFORE UPDATE ON cmbFileInfo FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER modelerStatus_rv_ins BEFORE INSERT ON modelerStatus FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER modelerStatus_rv_upd BEFORE UPDATE ON modelerStatus FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER modelerHistory_rv_ins BEFORE INSERT ON modelerHistory FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER modelerHistory_rv_upd BEFORE UPDATE ON modelerHistory FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER admin_rv_ins BEFORE INSERT ON admin FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
CREATE TRIGGER admin_rv_upd BEFORE UPDATE ON admin FOR EACH ROW SET NEW.lastModified = UNHEX(LPAD(HEX(NEXTVAL(rowversion_seq)), 16, '0'))//
DELIMITER ;

-- ------------------------------------------------------------------ seed data

INSERT INTO roles (roleID, roleName) VALUES (1, 'Administrator'), (2, 'Power User'), (3, 'User');
-- The administrator account for tries; the README gives its password.
INSERT INTO users (username, password, fullName, email, fileUnder, roleID)
    VALUES ('admin', 'obdavia-admin', 'Administrator', '', '', 1);
-- Printers added to the system join group 1 (AddModelersCommand), new users user group 1 (UserInfo).
INSERT INTO modelerGroups (modelerGroupID, groupName) VALUES (1, 'Default');
INSERT INTO userGroups (userGroupID, groupName) VALUES (1, 'Default');
INSERT INTO admin (adminID, fileStore) VALUES (1, 'FileStore');

DELIMITER //

-- ================================================================== users and roles

CREATE PROCEDURE UserLogin(IN p_username VARCHAR(50), IN p_password VARCHAR(50),
                           OUT p_userID INT, OUT p_fullName VARCHAR(50))
BEGIN
    SET p_userID = NULL, p_fullName = NULL;
    SELECT u.userID, u.fullName INTO p_userID, p_fullName
        FROM users u WHERE u.username = p_username AND BINARY u.password = BINARY p_password;
    SELECT r.roleName AS RoleName
        FROM users u JOIN roles r ON r.roleID = u.roleID
        WHERE u.userID = p_userID;
END//

CREATE PROCEDURE UsersGet()
BEGIN
    SELECT u.userID AS UserID, u.username AS Username, u.password AS Password, u.fullName AS FullName,
           u.email AS Email, u.fileUnder AS FileUnder, r.roleID AS RoleID, r.roleName AS RoleName
        FROM users u JOIN roles r ON r.roleID = u.roleID
        ORDER BY u.username;
END//

CREATE PROCEDURE UsersGetForUserGroup(IN p_userGroupID INT)
BEGIN
    SELECT u.userID AS UserID, u.username AS Username, u.password AS Password, u.fullName AS FullName,
           u.email AS Email, u.fileUnder AS FileUnder, r.roleID AS RoleID, r.roleName AS RoleName
        FROM userGroupMemberships m
        JOIN users u ON u.userID = m.userID
        JOIN roles r ON r.roleID = u.roleID
        WHERE m.userGroupID = p_userGroupID
        ORDER BY u.username;
END//

CREATE PROCEDURE UserAdd(IN p_username VARCHAR(50), IN p_password VARCHAR(50), IN p_fullName VARCHAR(50),
                         IN p_email VARCHAR(50), IN p_fileUnder VARCHAR(50), IN p_roleID INT, OUT p_userID INT)
BEGIN
    INSERT INTO users (username, password, fullName, email, fileUnder, roleID)
        VALUES (p_username, IFNULL(p_password, ''), IFNULL(p_fullName, ''), IFNULL(p_email, ''), IFNULL(p_fileUnder, ''), p_roleID);
    SET p_userID = LAST_INSERT_ID();
END//

CREATE PROCEDURE UserUpdate(IN p_userID INT, IN p_username VARCHAR(50), IN p_password VARCHAR(50), IN p_fullName VARCHAR(50),
                            IN p_email VARCHAR(50), IN p_fileUnder VARCHAR(50), IN p_roleID INT)
BEGIN
    UPDATE users SET username = p_username, password = IFNULL(p_password, ''), fullName = IFNULL(p_fullName, ''),
                     email = IFNULL(p_email, ''), fileUnder = IFNULL(p_fileUnder, ''), roleID = p_roleID
        WHERE userID = p_userID;
END//

CREATE PROCEDURE UserDelete(IN p_userID INT)
BEGIN
    DELETE FROM users WHERE userID = p_userID;
END//

CREATE PROCEDURE UserExists(IN p_username VARCHAR(50))
BEGIN
    DECLARE n INT;
    SELECT COUNT(*) INTO n FROM users WHERE username = p_username;
    SELECT n AS UserCount;
END//

CREATE PROCEDURE RolesGet()
BEGIN
    SELECT roleID AS RoleID, roleName AS RoleName FROM roles ORDER BY roleID;
END//

-- ------------------------------------------------------------------ user groups

CREATE PROCEDURE UserGroupsGet(OUT p_lastUpdated DATETIME(3))
BEGIN
    SELECT IFNULL(MAX(changed), NOW(3)) INTO p_lastUpdated FROM userGroups;
    SELECT userGroupID AS UserGroupID, groupName AS GroupName FROM userGroups ORDER BY groupName;
END//

CREATE PROCEDURE UserGroupAdd(IN p_userGroupName VARCHAR(50), OUT p_userGroupID INT)
BEGIN
    INSERT INTO userGroups (groupName) VALUES (p_userGroupName);
    SET p_userGroupID = LAST_INSERT_ID();
END//

CREATE PROCEDURE UserGroupUpdate(IN p_userGroupID INT, IN p_userGroupName VARCHAR(50))
BEGIN
    UPDATE userGroups SET groupName = p_userGroupName WHERE userGroupID = p_userGroupID;
END//

CREATE PROCEDURE UserGroupDelete(IN p_userGroupID INT)
BEGIN
    DELETE FROM userGroups WHERE userGroupID = p_userGroupID;
END//

CREATE PROCEDURE UserGroupExists(IN p_userGroupName VARCHAR(50))
BEGIN
    DECLARE n INT;
    SELECT COUNT(*) INTO n FROM userGroups WHERE groupName = p_userGroupName;
    SELECT n AS GroupCount;
END//

CREATE PROCEDURE UserGroupMembershipGetAll()
BEGIN
    SELECT userGroupMembershipID AS UserGroupMembershipID, userGroupID AS UserGroupID, userID AS UserID
        FROM userGroupMemberships ORDER BY userGroupMembershipID;
END//

CREATE PROCEDURE UserGetMembershipGroup(IN p_userGroupID INT)
BEGIN
    SELECT userGroupMembershipID AS UserGroupMembershipID, userGroupID AS UserGroupID, userID AS UserID
        FROM userGroupMemberships WHERE userGroupID = p_userGroupID ORDER BY userGroupMembershipID;
END//

CREATE PROCEDURE UserGroupMembershipAdd(IN p_userID INT, IN p_userGroupID INT, OUT p_userGroupMembershipID INT)
BEGIN
    INSERT INTO userGroupMemberships (userID, userGroupID) VALUES (p_userID, p_userGroupID);
    SET p_userGroupMembershipID = LAST_INSERT_ID();
END//

CREATE PROCEDURE UserGroupMembershipUpdate(IN p_userGroupMembershipID INT, IN p_userID INT, IN p_userGroupID INT)
BEGIN
    UPDATE userGroupMemberships SET userID = p_userID, userGroupID = p_userGroupID
        WHERE userGroupMembershipID = p_userGroupMembershipID;
END//

CREATE PROCEDURE UserGroupMembershipDelete(IN p_userGroupMembershipID INT)
BEGIN
    DELETE FROM userGroupMemberships WHERE userGroupMembershipID = p_userGroupMembershipID;
END//

-- ================================================================== printer groups

CREATE PROCEDURE ModelerGroupsGet(OUT p_lastUpdated DATETIME(3))
BEGIN
    SELECT IFNULL(MAX(changed), NOW(3)) INTO p_lastUpdated FROM modelerGroups;
    SELECT modelerGroupID AS ModelerGroupID, groupName AS GroupName FROM modelerGroups ORDER BY modelerGroupID;
END//

CREATE PROCEDURE ModelerGroupCreate(IN p_modelerGroupName VARCHAR(50), OUT p_modelerGroupID INT)
BEGIN
    INSERT INTO modelerGroups (groupName) VALUES (p_modelerGroupName);
    SET p_modelerGroupID = LAST_INSERT_ID();
END//

CREATE PROCEDURE ModelerGroupUpdate(IN p_modelerGroupID INT, IN p_modelerGroupName VARCHAR(50))
BEGIN
    UPDATE modelerGroups SET groupName = p_modelerGroupName WHERE modelerGroupID = p_modelerGroupID;
END//

-- The group's printers go back to group 1; group 1 itself stays.
CREATE PROCEDURE ModelerGroupDelete(IN p_modelerGroupID INT)
BEGIN
    IF p_modelerGroupID <> 1 THEN
        UPDATE modelerGroupMemberships SET modelerGroupID = 1 WHERE modelerGroupID = p_modelerGroupID;
        DELETE FROM modelerGroups WHERE modelerGroupID = p_modelerGroupID;
    END IF;
END//

CREATE PROCEDURE ModelerGroupMembershipGetAll()
BEGIN
    SELECT modelerGroupMembershipID AS ModelerGroupMembershipID, modelerGroupID AS ModelerGroupID, modelerName AS ModelerName
        FROM modelerGroupMemberships ORDER BY modelerGroupMembershipID;
END//

CREATE PROCEDURE ModelerGetMembershipGroup(IN p_modelerGroupID INT)
BEGIN
    SELECT modelerGroupMembershipID AS ModelerGroupMembershipID, modelerGroupID AS ModelerGroupID, modelerName AS ModelerName
        FROM modelerGroupMemberships WHERE modelerGroupID = p_modelerGroupID ORDER BY modelerGroupMembershipID;
END//

CREATE PROCEDURE ModelerGroupMembershipAdd(IN p_modelerName VARCHAR(50), IN p_modelerGroupID INT, OUT p_modelerGroupMembershipID INT)
BEGIN
    INSERT INTO modelerGroupMemberships (modelerName, modelerGroupID) VALUES (p_modelerName, p_modelerGroupID);
    SET p_modelerGroupMembershipID = LAST_INSERT_ID();
END//

CREATE PROCEDURE ModelerGroupMembershipUpdate(IN p_modelerGroupMembershipID INT, IN p_modelerName VARCHAR(50), IN p_modelerGroupID INT)
BEGIN
    UPDATE modelerGroupMemberships SET modelerName = p_modelerName, modelerGroupID = p_modelerGroupID
        WHERE modelerGroupMembershipID = p_modelerGroupMembershipID;
END//

CREATE PROCEDURE ModelerGroupMembershipDelete(IN p_modelerGroupMembershipID INT)
BEGIN
    DELETE FROM modelerGroupMemberships WHERE modelerGroupMembershipID = p_modelerGroupMembershipID;
END//

-- ================================================================== job files

CREATE PROCEDURE JobFileAdd(IN p_filename VARCHAR(256), IN p_fileType VARCHAR(10), IN p_uploaded BOOLEAN,
    IN p_packString LONGTEXT, IN p_comment VARCHAR(500), IN p_machineType VARCHAR(100), IN p_buildMode VARCHAR(100),
    IN p_partMaterial VARCHAR(100), IN p_partTip VARCHAR(100), IN p_supportMaterial VARCHAR(100), IN p_supportTip VARCHAR(100),
    IN p_sliceHeight DOUBLE, IN p_timeEstimate DOUBLE, IN p_partVolume DOUBLE, IN p_supportVolume DOUBLE,
    IN p_minX DOUBLE, IN p_minY DOUBLE, IN p_minZ DOUBLE, IN p_maxX DOUBLE, IN p_maxY DOUBLE, IN p_maxZ DOUBLE,
    IN p_numLayers INT, OUT p_jobFileID INT, OUT p_lastModified BINARY(8))
BEGIN
    INSERT INTO jobFiles (filename, fileType, uploaded, packString, comment, machineType, buildMode,
                          partMaterial, partTip, supportMaterial, supportTip, sliceHeight, timeEstimate,
                          partVolume, supportVolume, minX, minY, minZ, maxX, maxY, maxZ, numLayers)
        VALUES (p_filename, IFNULL(p_fileType, ''), IFNULL(p_uploaded, FALSE), p_packString, p_comment, p_machineType, p_buildMode,
                p_partMaterial, p_partTip, p_supportMaterial, p_supportTip, IFNULL(p_sliceHeight, 0), IFNULL(p_timeEstimate, 0),
                IFNULL(p_partVolume, 0), IFNULL(p_supportVolume, 0), IFNULL(p_minX, 0), IFNULL(p_minY, 0), IFNULL(p_minZ, 0),
                IFNULL(p_maxX, 0), IFNULL(p_maxY, 0), IFNULL(p_maxZ, 0), IFNULL(p_numLayers, 0));
    SET p_jobFileID = LAST_INSERT_ID();
    SELECT lastModified INTO p_lastModified FROM jobFiles WHERE jobFileID = p_jobFileID;
END//

CREATE PROCEDURE JobFileDelete(IN p_jobFileID INT)
BEGIN
    DELETE FROM jobFiles WHERE jobFileID = p_jobFileID;
END//

CREATE PROCEDURE JobFileUploaded(IN p_jobFileID INT, OUT p_lastModified BINARY(8))
BEGIN
    UPDATE jobFiles SET uploaded = TRUE WHERE jobFileID = p_jobFileID;
    SELECT lastModified INTO p_lastModified FROM jobFiles WHERE jobFileID = p_jobFileID;
END//

CREATE PROCEDURE CmbFileInfoAdd(IN p_jobFileID INT, IN p_cmbName VARCHAR(256), IN p_cmbFullFilename VARCHAR(256),
    IN p_quantity INT, IN p_packString LONGTEXT, IN p_comment VARCHAR(500), IN p_timeEstimate DOUBLE,
    IN p_partVolume DOUBLE, IN p_supportVolume DOUBLE,
    IN p_minX DOUBLE, IN p_minY DOUBLE, IN p_minZ DOUBLE, IN p_maxX DOUBLE, IN p_maxY DOUBLE, IN p_maxZ DOUBLE,
    IN p_numberOfLayers INT, OUT p_cmbFileInfoID INT, OUT p_lastModified BINARY(8))
BEGIN
    INSERT INTO cmbFileInfo (jobFileID, cmbName, cmbFullFilename, quantity, packString, comment, timeEstimate,
                             partVolume, supportVolume, minX, minY, minZ, maxX, maxY, maxZ, numberOfLayers)
        VALUES (p_jobFileID, IFNULL(p_cmbName, ''), IFNULL(p_cmbFullFilename, ''), IFNULL(p_quantity, 1), p_packString, p_comment,
                IFNULL(p_timeEstimate, 0), IFNULL(p_partVolume, 0), IFNULL(p_supportVolume, 0),
                IFNULL(p_minX, 0), IFNULL(p_minY, 0), IFNULL(p_minZ, 0), IFNULL(p_maxX, 0), IFNULL(p_maxY, 0), IFNULL(p_maxZ, 0),
                IFNULL(p_numberOfLayers, 0));
    SET p_cmbFileInfoID = LAST_INSERT_ID();
    SELECT lastModified INTO p_lastModified FROM cmbFileInfo WHERE cmbFileInfoID = p_cmbFileInfoID;
END//

CREATE PROCEDURE CmbFileInfoGetForJobFile(IN p_jobFileID INT)
BEGIN
    SELECT cmbFileInfoID AS CmbFileInfoID, jobFileID AS JobFileID, cmbName AS CmbName, cmbFullFilename AS CmbFullFilename,
           quantity AS Quantity, packString AS PackString, comment AS Comment, timeEstimate AS TimeEstimate,
           partVolume AS PartVolume, supportVolume AS SupportVolume,
           minX AS MinX, minY AS MinY, minZ AS MinZ, maxX AS MaxX, maxY AS MaxY, maxZ AS MaxZ,
           numberOfLayers AS NumberOfLayers, lastModified AS CmbFileInfoLastModified
        FROM cmbFileInfo WHERE jobFileID = p_jobFileID ORDER BY cmbFileInfoID;
END//

-- ================================================================== jobs

-- The columns Job reads: the job, its owner's name and its job file (JobFile prefixes the file's
-- material columns; PartVolume and SupportVolume are the job's consumed amounts).
CREATE PROCEDURE JobsGet(IN p_getDeleted BOOLEAN, IN p_fromDate DATETIME(3), OUT p_lastUpdated DATETIME(3))
BEGIN
    SET p_lastUpdated = NOW(3);
    SELECT j.jobID AS JobID, j.userID AS UserID, u.fullName AS UserName, j.jobFileID AS JobFileID,
           j.queueID AS QueueID, j.jobOwner AS JobOwner, j.jobName AS JobName, j.modelerName AS ModelerName,
           j.jobType AS JobType, j.startTime AS StartTime, j.endTime AS EndTime, j.note AS Note,
           j.partMaterial AS PartMaterial, j.partTip AS PartTip, j.supportMaterial AS SupportMaterial, j.supportTip AS SupportTip,
           j.downloadState AS DownloadState, j.buildState AS BuildState, j.deleted AS Deleted, j.created AS JobCreated,
           j.currentLayer AS CurrentLayer, j.buildTimeInSeconds AS BuildTimeInSeconds,
           j.partVolume AS PartVolume, j.supportVolume AS SupportVolume, j.syncedWithSyteline AS SyncedWithSyteline,
           j.lastModified AS JobLastModified,
           f.filename AS FileName, f.fileType AS FileType, f.uploaded AS Uploaded, f.packString AS PackString,
           f.comment AS Comment, f.machineType AS MachineType, f.buildMode AS BuildMode,
           f.partMaterial AS JobFilePartMaterial, f.partTip AS JobFilePartTip,
           f.supportMaterial AS JobFileSupportMaterial, f.supportTip AS JobFileSupportTip,
           f.sliceHeight AS SliceHeight, f.timeEstimate AS TimeEstimate,
           f.minX AS MinX, f.minY AS MinY, f.minZ AS MinZ, f.maxX AS MaxX, f.maxY AS MaxY, f.maxZ AS MaxZ,
           f.numLayers AS NumberOfLayers, f.created AS JobFileCreated
        FROM jobs j
        LEFT JOIN users u ON u.userID = j.userID
        LEFT JOIN jobFiles f ON f.jobFileID = j.jobFileID
        WHERE (p_getDeleted OR NOT j.deleted) AND j.endTime >= IFNULL(p_fromDate, '1753-01-01')
        ORDER BY j.modelerName, j.startTime;
END//

CREATE PROCEDURE JobGetFromID(IN p_jobID INT, OUT p_lastUpdated DATETIME(3))
BEGIN
    SET p_lastUpdated = NOW(3);
    SELECT j.jobID AS JobID, j.userID AS UserID, u.fullName AS UserName, j.jobFileID AS JobFileID,
           j.queueID AS QueueID, j.jobOwner AS JobOwner, j.jobName AS JobName, j.modelerName AS ModelerName,
           j.jobType AS JobType, j.startTime AS StartTime, j.endTime AS EndTime, j.note AS Note,
           j.partMaterial AS PartMaterial, j.partTip AS PartTip, j.supportMaterial AS SupportMaterial, j.supportTip AS SupportTip,
           j.downloadState AS DownloadState, j.buildState AS BuildState, j.deleted AS Deleted, j.created AS JobCreated,
           j.currentLayer AS CurrentLayer, j.buildTimeInSeconds AS BuildTimeInSeconds,
           j.partVolume AS PartVolume, j.supportVolume AS SupportVolume, j.syncedWithSyteline AS SyncedWithSyteline,
           j.lastModified AS JobLastModified,
           f.filename AS FileName, f.fileType AS FileType, f.uploaded AS Uploaded, f.packString AS PackString,
           f.comment AS Comment, f.machineType AS MachineType, f.buildMode AS BuildMode,
           f.partMaterial AS JobFilePartMaterial, f.partTip AS JobFilePartTip,
           f.supportMaterial AS JobFileSupportMaterial, f.supportTip AS JobFileSupportTip,
           f.sliceHeight AS SliceHeight, f.timeEstimate AS TimeEstimate,
           f.minX AS MinX, f.minY AS MinY, f.minZ AS MinZ, f.maxX AS MaxX, f.maxY AS MaxY, f.maxZ AS MaxZ,
           f.numLayers AS NumberOfLayers, f.created AS JobFileCreated
        FROM jobs j
        LEFT JOIN users u ON u.userID = j.userID
        LEFT JOIN jobFiles f ON f.jobFileID = j.jobFileID
        WHERE j.jobID = p_jobID;
END//

-- A new, empty job row for the user; the job is filled in and saved through JobUpdate.
CREATE PROCEDURE JobCreate(IN p_userID INT, OUT p_jobID INT, OUT p_lastModified BINARY(8))
BEGIN
    INSERT INTO jobs (userID, startTime, endTime, note) VALUES (p_userID, NOW(3), NOW(3), '');
    SET p_jobID = LAST_INSERT_ID();
    SELECT lastModified INTO p_lastModified FROM jobs WHERE jobID = p_jobID;
END//

CREATE PROCEDURE JobAdd(IN p_userID INT, IN p_jobFileID INT, IN p_jobName VARCHAR(200), IN p_modelerName VARCHAR(200),
    IN p_jobType VARCHAR(20), IN p_startTime DATETIME(3), IN p_endTime DATETIME(3), IN p_note LONGTEXT,
    OUT p_jobID INT, OUT p_lastModified BINARY(8))
BEGIN
    INSERT INTO jobs (userID, jobFileID, jobName, modelerName, jobType, startTime, endTime, note)
        VALUES (p_userID, p_jobFileID, IFNULL(p_jobName, ''), IFNULL(p_modelerName, ''), IFNULL(p_jobType, ''),
                p_startTime, p_endTime, p_note);
    SET p_jobID = LAST_INSERT_ID();
    SELECT lastModified INTO p_lastModified FROM jobs WHERE jobID = p_jobID;
END//

-- Optimistic concurrency: the update is refused when the job changed since @lastModified was read.
CREATE PROCEDURE JobUpdate(IN p_jobID INT, IN p_jobFileID INT, IN p_jobName VARCHAR(200), IN p_modelerName VARCHAR(200),
    IN p_jobType VARCHAR(20), IN p_startTime DATETIME(3), IN p_endTime DATETIME(3), IN p_note LONGTEXT,
    IN p_syncedWithSyteline BOOLEAN, IN p_currentLayer INT, IN p_buildTimeInSeconds DOUBLE,
    IN p_partConsumed DOUBLE, IN p_supportConsumed DOUBLE, IN p_lastModified BINARY(8), OUT p_newLastModified BINARY(8))
BEGIN
    UPDATE jobs SET jobFileID = p_jobFileID, jobName = IFNULL(p_jobName, ''), modelerName = IFNULL(p_modelerName, ''),
                    jobType = IFNULL(p_jobType, ''), startTime = p_startTime, endTime = p_endTime, note = p_note,
                    syncedWithSyteline = IFNULL(p_syncedWithSyteline, FALSE), currentLayer = IFNULL(p_currentLayer, 0),
                    buildTimeInSeconds = IFNULL(p_buildTimeInSeconds, 0), partVolume = IFNULL(p_partConsumed, 0),
                    supportVolume = IFNULL(p_supportConsumed, 0)
        WHERE jobID = p_jobID AND lastModified = p_lastModified;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The job was changed or deleted by another user since it was read.';
    END IF;
    SELECT lastModified INTO p_newLastModified FROM jobs WHERE jobID = p_jobID;
END//

-- Jobs are kept and marked deleted (JobsGet can still return them).
CREATE PROCEDURE JobDelete(IN p_jobID INT)
BEGIN
    UPDATE jobs SET deleted = TRUE WHERE jobID = p_jobID;
END//

CREATE PROCEDURE JobDownloaded(IN p_jobID INT, IN p_downloadState INT, OUT p_lastModified BINARY(8))
BEGIN
    UPDATE jobs SET downloadState = p_downloadState WHERE jobID = p_jobID;
    SELECT lastModified INTO p_lastModified FROM jobs WHERE jobID = p_jobID;
END//

-- The printer's jobs from the start of its current job on (or from now), and the current job itself.
CREATE PROCEDURE JobsGetForSync(IN p_jobID INT, IN p_queueID VARCHAR(200), IN p_modelerName VARCHAR(200))
BEGIN
    DECLARE firstTime DATETIME(3);
    SELECT MIN(startTime) INTO firstTime FROM jobs
        WHERE (p_jobID > 0 AND jobID = p_jobID) OR (IFNULL(p_jobID, 0) <= 0 AND p_queueID <> '' AND queueID = p_queueID);
    SET firstTime = IFNULL(firstTime, NOW(3));
    SELECT j.jobID AS JobID, j.queueID AS QueueID, IFNULL(NULLIF(u.fullName, ''), j.jobOwner) AS JobOwner,
           j.jobName AS JobName, j.modelerName AS ModelerName, j.jobType AS JobType,
           j.startTime AS StartTime, j.endTime AS EndTime,
           j.partMaterial AS PartMaterial, j.partTip AS PartTip, j.partVolume AS PartVolume,
           j.supportMaterial AS SupportMaterial, j.supportTip AS SupportTip, j.supportVolume AS SupportVolume,
           j.downloadState AS DownloadState, j.buildState AS BuildState, j.currentLayer AS CurrentLayer,
           j.buildTimeInSeconds AS BuildTimeInSeconds, j.deleted AS Deleted, j.lastModified AS JobLastModified
        FROM jobs j LEFT JOIN users u ON u.userID = j.userID
        WHERE j.modelerName = p_modelerName AND NOT j.deleted
          AND (j.endTime >= firstTime OR j.jobID = p_jobID OR (p_queueID <> '' AND j.queueID = p_queueID))
        ORDER BY j.startTime;
END//

-- The status collector's changes to one job; no row is changed (and the caller's adapter reports a
-- concurrency violation) when the job changed since it was read.
CREATE PROCEDURE JobSync(IN p_jobID INT, IN p_queueID VARCHAR(200), IN p_startTime DATETIME(3), IN p_endTime DATETIME(3),
    IN p_partMaterial VARCHAR(100), IN p_partTip VARCHAR(100), IN p_partVolume DOUBLE,
    IN p_supportMaterial VARCHAR(100), IN p_supportTip VARCHAR(100), IN p_supportVolume DOUBLE,
    IN p_buildState INT, IN p_downloadState INT, IN p_currentLayer INT, IN p_buildTimeInSeconds DOUBLE,
    IN p_lastModified BINARY(8))
BEGIN
    UPDATE jobs SET queueID = p_queueID, startTime = p_startTime, endTime = p_endTime,
                    partMaterial = p_partMaterial, partTip = p_partTip, partVolume = IFNULL(p_partVolume, 0),
                    supportMaterial = p_supportMaterial, supportTip = p_supportTip, supportVolume = IFNULL(p_supportVolume, 0),
                    buildState = IFNULL(p_buildState, 0), downloadState = IFNULL(p_downloadState, 0),
                    currentLayer = IFNULL(p_currentLayer, 0), buildTimeInSeconds = IFNULL(p_buildTimeInSeconds, 0)
        WHERE jobID = p_jobID AND lastModified = p_lastModified;
END//

-- A job found in a printer's queue that the schedule did not know.
CREATE PROCEDURE JobAddSync(IN p_queueID VARCHAR(200), IN p_jobOwner VARCHAR(200), IN p_jobName VARCHAR(200),
    IN p_modelerName VARCHAR(200), IN p_jobType VARCHAR(20), IN p_startTime DATETIME(3), IN p_endTime DATETIME(3),
    IN p_buildState INT, IN p_downloadState INT)
BEGIN
    INSERT INTO jobs (queueID, jobOwner, jobName, modelerName, jobType, startTime, endTime, note, buildState, downloadState)
        VALUES (p_queueID, p_jobOwner, IFNULL(p_jobName, ''), IFNULL(p_modelerName, ''), IFNULL(p_jobType, ''),
                p_startTime, p_endTime, '', IFNULL(p_buildState, 0), IFNULL(p_downloadState, 0));
END//

-- Jobs to send to their printers: not built, not yet downloaded, file uploaded, due to start within
-- the admin's minutesBeforeDownload of @fromDate; grouped by printer, earliest first.
CREATE PROCEDURE JobsGetForDownload(IN p_fromDate DATETIME(3))
BEGIN
    DECLARE leadMinutes INT;
    SELECT minutesBeforeDownload INTO leadMinutes FROM admin WHERE adminID = 1;
    SELECT j.jobID AS JobID, j.jobName AS JobName, u.fullName AS UserName, j.jobOwner AS JobOwner,
           j.jobFileID AS JobFileID, f.filename AS JobFilename, j.modelerName AS ModelerName, j.startTime AS StartTime
        FROM jobs j
        JOIN jobFiles f ON f.jobFileID = j.jobFileID
        LEFT JOIN users u ON u.userID = j.userID
        WHERE NOT j.deleted AND j.buildState = 0 AND j.downloadState = 0 AND f.uploaded
          AND j.modelerName <> ''
          AND j.startTime <= p_fromDate + INTERVAL IFNULL(leadMinutes, 0) MINUTE
        ORDER BY j.modelerName, j.startTime;
END//

-- A printer removed from the system: its jobs that are not on the printer's queue go.
CREATE PROCEDURE DeleteUnqueuedJobsForModeler(IN p_ModelerName VARCHAR(200))
BEGIN
    UPDATE jobs SET deleted = TRUE
        WHERE modelerName = p_ModelerName AND (queueID IS NULL OR queueID = '') AND buildState = 0;
END//

-- ================================================================== materials

CREATE PROCEDURE MaterialTypesGet(OUT p_lastUpdated DATETIME(3))
BEGIN
    SELECT IFNULL(MAX(changed), NOW(3)) INTO p_lastUpdated FROM materialTypes;
    SELECT materialTypeID AS MaterialTypeID, materialTypeName AS MaterialTypeName FROM materialTypes ORDER BY materialTypeID;
END//

-- Material type names are unique: an existing name gives its existing id.
CREATE PROCEDURE MaterialTypeCreate(IN p_materialTypeName VARCHAR(100), OUT p_materialTypeID INT)
BEGIN
    INSERT IGNORE INTO materialTypes (materialTypeName) VALUES (p_materialTypeName);
    SELECT materialTypeID INTO p_materialTypeID FROM materialTypes WHERE materialTypeName = p_materialTypeName;
END//

CREATE PROCEDURE MaterialTypeAdd(IN p_materialTypeName VARCHAR(100), OUT p_materialTypeID INT)
BEGIN
    INSERT IGNORE INTO materialTypes (materialTypeName) VALUES (p_materialTypeName);
    SELECT materialTypeID INTO p_materialTypeID FROM materialTypes WHERE materialTypeName = p_materialTypeName;
END//

CREATE PROCEDURE MaterialTypeUpdate(IN p_materialTypeID INT, IN p_materialTypeName VARCHAR(100))
BEGIN
    UPDATE materialTypes SET materialTypeName = p_materialTypeName WHERE materialTypeID = p_materialTypeID;
END//

CREATE PROCEDURE MaterialContainersGet(OUT p_lastUpdated DATETIME(3))
BEGIN
    SELECT IFNULL(MAX(changed), NOW(3)) INTO p_lastUpdated FROM materialContainers;
    SELECT materialContainerID AS MaterialContainerID, materialTypeID AS MaterialTypeID, serialNumber AS SerialNumber,
           manufacturedLot AS ManufacturedLot, manufacturedDate AS ManufacturedDate,
           remainingMaterial AS RemainingMaterial, materialTimestamp AS MaterialTimestamp
        FROM materialContainers ORDER BY materialContainerID;
END//

CREATE PROCEDURE MaterialContainerExists(IN p_serialNumber VARCHAR(100), IN p_materialTypeID INT, IN p_manufacturedDate DATETIME(3))
BEGIN
    DECLARE n INT;
    SELECT COUNT(*) INTO n FROM materialContainers
        WHERE serialNumber = p_serialNumber AND materialTypeID = p_materialTypeID AND manufacturedDate = p_manufacturedDate;
    SELECT n AS ContainerCount;
END//

CREATE PROCEDURE MaterialContainerAdd(IN p_materialTypeID INT, IN p_serialNumber VARCHAR(100), IN p_manufacturedLot VARCHAR(100),
    IN p_manufacturedDate DATETIME(3), IN p_remainingMaterial DOUBLE, IN p_materialTimestamp DATETIME(3),
    OUT p_materialContainerID INT)
BEGIN
    INSERT INTO materialContainers (materialTypeID, serialNumber, manufacturedLot, manufacturedDate, remainingMaterial, materialTimestamp)
        VALUES (p_materialTypeID, IFNULL(p_serialNumber, ''), IFNULL(p_manufacturedLot, ''), p_manufacturedDate,
                IFNULL(p_remainingMaterial, 0), IFNULL(p_materialTimestamp, NOW(3)));
    SET p_materialContainerID = LAST_INSERT_ID();
END//

CREATE PROCEDURE MaterialContainerUpdate(IN p_materialContainerID INT, IN p_materialTypeID INT, IN p_serialNumber VARCHAR(100),
    IN p_manufacturedLot VARCHAR(100), IN p_manufacturedDate DATETIME(3), IN p_remainingMaterial DOUBLE,
    IN p_materialTimestamp DATETIME(3))
BEGIN
    UPDATE materialContainers SET materialTypeID = p_materialTypeID, serialNumber = IFNULL(p_serialNumber, ''),
                                  manufacturedLot = IFNULL(p_manufacturedLot, ''), manufacturedDate = p_manufacturedDate,
                                  remainingMaterial = IFNULL(p_remainingMaterial, 0),
                                  materialTimestamp = IFNULL(p_materialTimestamp, NOW(3))
        WHERE materialContainerID = p_materialContainerID;
END//

CREATE PROCEDURE MaterialContainerDelete(IN p_materialContainerID INT)
BEGIN
    DELETE FROM materialContainers WHERE materialContainerID = p_materialContainerID;
END//

CREATE PROCEDURE JobMaterialUseAdd(IN p_jobID INT, IN p_materialContainerID INT, OUT p_jobMaterialUseID INT)
BEGIN
    INSERT INTO jobMaterialUse (jobID, materialContainerID) VALUES (p_jobID, p_materialContainerID);
    SET p_jobMaterialUseID = LAST_INSERT_ID();
END//

CREATE PROCEDURE JobMaterialUseGetAll()
BEGIN
    SELECT jobMaterialUseID AS JobMaterialUseID, jobID AS JobID, materialContainerID AS MaterialContainerID
        FROM jobMaterialUse ORDER BY jobMaterialUseID;
END//

-- The uses of one job (@materialContainerID 0) or of one container (@jobID 0).
CREATE PROCEDURE JobMaterialUseGet(IN p_jobID INT, IN p_materialContainerID INT)
BEGIN
    SELECT jobMaterialUseID AS JobMaterialUseID, jobID AS JobID, materialContainerID AS MaterialContainerID
        FROM jobMaterialUse
        WHERE (IFNULL(p_jobID, 0) = 0 OR jobID = p_jobID)
          AND (IFNULL(p_materialContainerID, 0) = 0 OR materialContainerID = p_materialContainerID)
        ORDER BY jobMaterialUseID;
END//

CREATE PROCEDURE GetMaterialUsedForJob(IN p_jobID INT)
BEGIN
    SELECT u.jobID AS JobID, c.serialNumber AS SerialNumber, c.manufacturedDate AS ManufacturedDate,
           c.manufacturedLot AS ManufacturedLot, c.materialTimestamp AS MaterialTimestamp,
           t.materialTypeName AS MaterialTypeName
        FROM jobMaterialUse u
        JOIN materialContainers c ON c.materialContainerID = u.materialContainerID
        JOIN materialTypes t ON t.materialTypeID = c.materialTypeID
        WHERE u.jobID = p_jobID
        ORDER BY u.jobMaterialUseID;
END//

-- ================================================================== printer status and history

-- The status collector starts afresh: no printer has a stored status.
CREATE PROCEDURE ModelerStatusClearAll()
BEGIN
    DELETE FROM modelerStatus;
END//

CREATE PROCEDURE ModelerNeedsUpdate(IN p_modelerName VARCHAR(200))
BEGIN
    INSERT INTO modelerStatus (modelerName, needsUpdate) VALUES (p_modelerName, TRUE)
        ON DUPLICATE KEY UPDATE needsUpdate = TRUE;
END//

-- The printers waiting for a status fetch; they are taken off the list as they are returned.
CREATE PROCEDURE ModelersToUpdate()
BEGIN
    CREATE TEMPORARY TABLE IF NOT EXISTS modelersToUpdate (modelerName VARCHAR(200) PRIMARY KEY);
    DELETE FROM modelersToUpdate;
    INSERT INTO modelersToUpdate SELECT modelerName FROM modelerStatus WHERE needsUpdate;
    UPDATE modelerStatus s JOIN modelersToUpdate t ON t.modelerName = s.modelerName SET s.needsUpdate = FALSE;
    SELECT modelerName AS ModelerName FROM modelersToUpdate ORDER BY modelerName;
    DROP TEMPORARY TABLE modelersToUpdate;
END//

-- A NULL status (printer disconnected) is stored as NULL.
CREATE PROCEDURE ModelerStatusAddOrUpdate(IN p_modelerName VARCHAR(200), IN p_statusXML LONGTEXT)
BEGIN
    INSERT INTO modelerStatus (modelerName, statusXML) VALUES (p_modelerName, p_statusXML)
        ON DUPLICATE KEY UPDATE statusXML = p_statusXML;
END//

-- The printer's latest status when it changed since @lastModified (@newStatus), its row version
-- (NULL when the printer has no stored status) and the history runs changed since @lastModified.
CREATE PROCEDURE ModelerStatusGetLatest(IN p_modelerName VARCHAR(200), IN p_lastModified BINARY(8),
    OUT p_newStatus BOOLEAN, OUT p_newLastModified BINARY(8), OUT p_statusXML LONGTEXT)
BEGIN
    SET p_newStatus = FALSE, p_newLastModified = NULL, p_statusXML = NULL;
    SELECT lastModified, statusXML INTO p_newLastModified, p_statusXML
        FROM modelerStatus WHERE modelerName = p_modelerName;
    SET p_newStatus = p_newLastModified IS NOT NULL AND (p_lastModified IS NULL OR p_newLastModified <> p_lastModified);
    SELECT modelerHistoryID AS ModelerHistoryID, modelerName AS ModelerName, jobID AS JobID, queueID AS QueueID,
           status AS Status, startTime AS StartTime, endTime AS EndTime, changed AS Changed,
           lastModified AS ModelerHistoryLastModified
        FROM modelerHistory
        WHERE modelerName = p_modelerName AND (p_lastModified IS NULL OR lastModified > p_lastModified)
        ORDER BY startTime;
END//

-- A new run of one status on a printer, from @currentDate.
CREATE PROCEDURE ModelerHistoryAdd(IN p_modelerName VARCHAR(200), IN p_jobID INT, IN p_queueID VARCHAR(200),
    IN p_status VARCHAR(50), IN p_statusXML LONGTEXT, IN p_currentDate DATETIME(3), OUT p_modelerHistoryID INT)
BEGIN
    INSERT INTO modelerHistory (modelerName, jobID, queueID, status, statusXML, startTime, endTime, changed)
        VALUES (p_modelerName, p_jobID, p_queueID, IFNULL(p_status, ''), p_statusXML, p_currentDate, p_currentDate, p_currentDate);
    SET p_modelerHistoryID = LAST_INSERT_ID();
END//

-- Extends a run to @currentDate; the job and queue ids are replaced only by non-NULL ones, and the
-- run keeps the status it started with.
CREATE PROCEDURE ModelerHistoryUpdate(IN p_modelerHistoryID INT, IN p_jobID INT, IN p_queueID VARCHAR(200),
    IN p_status VARCHAR(50), IN p_statusXML LONGTEXT, IN p_currentDate DATETIME(3))
BEGIN
    UPDATE modelerHistory SET jobID = IFNULL(p_jobID, jobID), queueID = IFNULL(p_queueID, queueID),
                              statusXML = IFNULL(p_statusXML, statusXML), endTime = p_currentDate, changed = p_currentDate
        WHERE modelerHistoryID = p_modelerHistoryID;
END//

-- A printer renamed: its history, status, jobs and group membership follow the new name.
CREATE PROCEDURE UpdateHistoryForModelerChange(IN p_origModelerName VARCHAR(200), IN p_newModelerName VARCHAR(200))
BEGIN
    UPDATE modelerHistory SET modelerName = p_newModelerName WHERE modelerName = p_origModelerName;
    UPDATE jobs SET modelerName = p_newModelerName WHERE modelerName = p_origModelerName;
    DELETE FROM modelerStatus WHERE modelerName = p_newModelerName;
    UPDATE modelerStatus SET modelerName = p_newModelerName WHERE modelerName = p_origModelerName;
END//

CREATE PROCEDURE FullStatusLogAdd(IN p_modelerName VARCHAR(64), IN p_statusSource VARCHAR(32),
    IN p_modelerState VARCHAR(50), IN p_currentModeler VARCHAR(64), IN p_partName VARCHAR(256), IN p_startTimeRaw DATETIME(3),
    IN p_jobElapsedTime VARCHAR(50), IN p_timeRemaining VARCHAR(50), IN p_jobProgress VARCHAR(50), IN p_layer VARCHAR(50),
    IN p_modelMaterialName VARCHAR(50), IN p_supportMaterialName VARCHAR(50), IN p_queueIndexAdjust INT,
    IN p_genModelerStatus VARCHAR(50), IN p_genModCount INT, IN p_genModelerType VARCHAR(50),
    IN p_genPartTip VARCHAR(50), IN p_genSupportTip VARCHAR(50), IN p_genServerTime DATETIME(3),
    IN p_cjJobName VARCHAR(256), IN p_cjJobID VARCHAR(50), IN p_cjOwner VARCHAR(50), IN p_cjSubmitTime DATETIME(3),
    IN p_cjBuildTime VARCHAR(50), IN p_cjEstBuildTime VARCHAR(50), IN p_cjStartTime DATETIME(3), IN p_cjEndTime DATETIME(3),
    IN p_cjCompletionStatus VARCHAR(64), IN p_cjCurrentLayer INT, IN p_cjTotalLayers INT,
    IN p_pjJobName VARCHAR(256), IN p_pjJobID VARCHAR(50), IN p_pjOwner VARCHAR(50), IN p_pjSubmitTime DATETIME(3),
    IN p_pjBuildTime VARCHAR(50), IN p_pjEstBuildTime VARCHAR(50), IN p_pjStartTime DATETIME(3), IN p_pjEndTime DATETIME(3),
    IN p_pjCompletionStatus VARCHAR(64), IN p_pjCurrentLayer INT, IN p_pjTotalLayers INT,
    IN p_queueJobs VARCHAR(1024), IN p_fullStatusXML LONGTEXT)
BEGIN
    INSERT INTO fullStatusLog (modelerName, statusSource, modelerState, currentModeler, partName, startTimeRaw,
        jobElapsedTime, timeRemaining, jobProgress, layer, modelMaterialName, supportMaterialName, queueIndexAdjust,
        genModelerStatus, genModCount, genModelerType, genPartTip, genSupportTip, genServerTime,
        cjJobName, cjJobID, cjOwner, cjSubmitTime, cjBuildTime, cjEstBuildTime, cjStartTime, cjEndTime,
        cjCompletionStatus, cjCurrentLayer, cjTotalLayers,
        pjJobName, pjJobID, pjOwner, pjSubmitTime, pjBuildTime, pjEstBuildTime, pjStartTime, pjEndTime,
        pjCompletionStatus, pjCurrentLayer, pjTotalLayers, queueJobs, fullStatusXML)
    VALUES (p_modelerName, p_statusSource, p_modelerState, p_currentModeler, p_partName, p_startTimeRaw,
        p_jobElapsedTime, p_timeRemaining, p_jobProgress, p_layer, p_modelMaterialName, p_supportMaterialName, p_queueIndexAdjust,
        p_genModelerStatus, p_genModCount, p_genModelerType, p_genPartTip, p_genSupportTip, p_genServerTime,
        p_cjJobName, p_cjJobID, p_cjOwner, p_cjSubmitTime, p_cjBuildTime, p_cjEstBuildTime, p_cjStartTime, p_cjEndTime,
        p_cjCompletionStatus, p_cjCurrentLayer, p_cjTotalLayers,
        p_pjJobName, p_pjJobID, p_pjOwner, p_pjSubmitTime, p_pjBuildTime, p_pjEstBuildTime, p_pjStartTime, p_pjEndTime,
        p_pjCompletionStatus, p_pjCurrentLayer, p_pjTotalLayers, p_queueJobs, p_fullStatusXML);
END//

-- ================================================================== admin

-- Run when the service starts: makes sure the settings row and printer and user group 1 exist.
CREATE PROCEDURE InitDB()
BEGIN
    INSERT IGNORE INTO admin (adminID, fileStore) VALUES (1, 'FileStore');
    INSERT IGNORE INTO modelerGroups (modelerGroupID, groupName) VALUES (1, 'Default');
    INSERT IGNORE INTO userGroups (userGroupID, groupName) VALUES (1, 'Default');
END//

CREATE PROCEDURE AdminDetails()
BEGIN
    SELECT autoDownload AS AutoDownload, autoShiftSchedule AS AutoShiftSchedule, applyWorkingHours AS ApplyWorkingHours,
           workingHours AS WorkingHours, fileStore AS FileStore, minutesBeforeDownload AS MinutesBeforeDownload,
           lastModified AS SettingsLastModified
        FROM admin WHERE adminID = 1;
END//

CREATE PROCEDURE AdminUpdate(IN p_autoDownload BOOLEAN, IN p_autoShiftSchedule BOOLEAN, IN p_applyWorkingHours BOOLEAN,
    IN p_workingHours LONGTEXT, IN p_fileStore VARCHAR(256), IN p_minutesBeforeDownload INT)
BEGIN
    UPDATE admin SET autoDownload = IFNULL(p_autoDownload, FALSE), autoShiftSchedule = IFNULL(p_autoShiftSchedule, FALSE),
                     applyWorkingHours = IFNULL(p_applyWorkingHours, FALSE), workingHours = p_workingHours,
                     fileStore = IFNULL(p_fileStore, ''), minutesBeforeDownload = IFNULL(p_minutesBeforeDownload, 0)
        WHERE adminID = 1;
END//

CREATE PROCEDURE AdminLastModified(OUT p_lastModified BINARY(8))
BEGIN
    SELECT lastModified INTO p_lastModified FROM admin WHERE adminID = 1;
END//

CREATE PROCEDURE NotifyGet()
BEGIN
    SELECT statusNotifySettings AS StatusNotifySettings FROM admin WHERE adminID = 1;
END//

CREATE PROCEDURE NotifyUpdate(IN p_statusNotifySettings LONGTEXT)
BEGIN
    UPDATE admin SET statusNotifySettings = p_statusNotifySettings WHERE adminID = 1;
END//

-- ================================================================== saved filters

CREATE PROCEDURE FilterStringsGet(OUT p_lastUpdated DATETIME(3))
BEGIN
    SELECT IFNULL(MAX(changed), NOW(3)) INTO p_lastUpdated FROM filterStrings;
    SELECT filterID AS FilterID, filterName AS FilterName, filterString AS FilterString, userID AS UserID
        FROM filterStrings ORDER BY filterName;
END//

CREATE PROCEDURE FilterStringCreate(IN p_filterName VARCHAR(64), IN p_filterString VARCHAR(1024), IN p_userID INT, OUT p_filterID INT)
BEGIN
    INSERT INTO filterStrings (filterName, filterString, userID) VALUES (p_filterName, IFNULL(p_filterString, ''), p_userID);
    SET p_filterID = LAST_INSERT_ID();
END//

CREATE PROCEDURE FilterStringUpdate(IN p_filterID INT, IN p_userID INT, IN p_filterName VARCHAR(64), IN p_filterString VARCHAR(1024))
BEGIN
    UPDATE filterStrings SET userID = p_userID, filterName = p_filterName, filterString = IFNULL(p_filterString, '')
        WHERE filterID = p_filterID;
END//

CREATE PROCEDURE FilterStringDelete(IN p_filterID INT)
BEGIN
    DELETE FROM filterStrings WHERE filterID = p_filterID;
END//

DELIMITER ;
